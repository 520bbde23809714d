/*
 * Saves and reads Windows user info in a token store, keyed by a code string. Initialize chooses
 * the store from the UAS configuration. Insert serializes the user into a token, and GetAsync
 * deserializes it back. Initialize must run first, otherwise store is null.
 */
using System;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using Norvedex.UAS.DataComponent;
using Norvedex.UAS.DataComponent.Configuration;
using Norvedex.UAS.DataComponent.Entities;
using Norvedex.UAS.DataComponent.InMemory.Store;
using Norvedex.UAS.DataComponent.Interfaces;
using Norvedex.UAS.DataComponent.SqlServer.Store;
using Norvedex.UAS.Extensions.Core;
using Norvedex.UAS.Owin.Security.Windows.Models;
using Newtonsoft.Json;

namespace Norvedex.Uas.WindowsAuthenticationService
{
    public class UserCacheIdentities
    {
        ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        IOperationalDataComponent store;

        public void Initialize()
        {
            AuthenticationElement configuration = Norvedex.UAS.Extensions.Core.Configuration.UasConfigurationService.Instance.GetConfiguration();

            // A missing configuration or an empty DataComponentType selects the in-memory fabric's
            // type name.
            var storeName = string.IsNullOrEmpty(configuration?.DataComponentType) ? typeof(Norvedex.UAS.DataComponent.InMemory.IdentityServerFactoryFabric).FullName : configuration.DataComponentType;

            // Only this exact type name selects SQL Server. Any other name falls back to the
            // in-memory store.
            if (storeName == "Norvedex.UAS.DataComponent.SqlServer.IdentityServerFactoryFabric")
            {
                this.store = new SqlOperationalDataComponent(configuration?.DataComponentParameters);
            }
            else
            {
                this.store = new InMemoryOperationalDataComponent();
            }
        }

        public void Insert(string code, WindowsUserInfo userIdentity)
        {
            try
            {
                // The whole WindowsUserInfo is kept as JSON in JsonCode. GetAsync reads it back
                // from there.
                this.store.AddToken(new Token
                {
                    ClientId = "dtpx",
                    Key = code,
                    Expiry = userIdentity.AccountExpirationDate ?? DateTime.Now.AddDays(30),
                    SubjectId = userIdentity.Subject,
                    JsonCode = JsonConvert.SerializeObject(userIdentity)
                });

                _log.Info("WindowsUserInfo OK with Host : " + Dns.GetHostName());
            }
            catch (Exception)
            {
                _log.Error("WindowsUserInfo KO with code " + code + " and Host : " + Dns.GetHostName() + " and userIdentity :" + JsonConvert.SerializeObject(userIdentity));
            }
        }

        public async Task<WindowsUserInfo> GetAsync(string code)
        {
            WindowsUserInfo identity = null;

            var token = await this.store.GetTokenAsync(code, TokenType.TokenHandle);
            // A missing token and a token without JSON both leave identity null.
            if (token != null && token.JsonCode != null)
            {
                identity = JsonConvert.DeserializeObject<WindowsUserInfo>(token.JsonCode);
            }

            if (identity == null)
            {
                _log.Error("Get WindowsUserInfo KO - Host : " + Dns.GetHostName() + " Code : " + code);
            }
            else
            {
                _log.Info("Get WindowsUserInfo OK - Host : " + Dns.GetHostName());
            }

            return identity;
        }
    }
}
