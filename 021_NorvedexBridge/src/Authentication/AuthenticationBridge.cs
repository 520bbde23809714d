/*
 * Authenticates a login against a Jalririo environment by serializing AuthenticationParameters to
 * JSON and sending it to the SSP "macro" service with the authentication macro id, then
 * deserializing the JSON reply into AuthenticationResult. The public Authenticate picks the
 * login/password or token form of the parameters. The private overload makes the call and turns
 * any exception into an error result. The remaining interface members answer locally without
 * calling the manager.
 */
using System;
using System.Collections.Generic;
using Norvedex.Bridge.Constants;
using Norvedex.Bridge.Core;
using Norvedex.Bridge.Interfaces;
using Norvedex.Bridge.Models;
using Newtonsoft.Json;

namespace Norvedex.Bridge.Authentication
{
    public interface IAuthenticationBridge
    {
        [Obsolete]
        AuthenticationResult Authenticate(string environmentId, string login, string password);
        void CloseSession(JalririoSession session);
        bool Validate(string token);
        JalririoUser GetProfile(string login);
        JalririoSession OpenSession();
    }

    /// <summary>
    /// Filled by deserializing the macro's JSON reply, so its property names are matched against
    /// the reply's keys; after an exception only IsAuthenticated and Error are set.
    /// </summary>
    public class AuthenticationResult
    {
        public string AuthenticatedPerson { get; set; }
        public string AuthenticatedWebUser { get; set; }
        public string AuthenticatedLogin { get; set; }
        public string AuthToken { get; set; }
        public bool IsAuthenticated { get; set; }
        public bool PasswdIsExpired { get; set; }
        public string Error { get; set; }
    }

    public class AuthenticationBridge : IAuthenticationBridge
    {
        private readonly IJalririoManager _jalririoManager;

        /// <summary>
        /// Builds a JalririoManager with two empty strings; the internal constructor lets another
        /// IJalririoManager be supplied instead.
        /// </summary>
        public AuthenticationBridge()
            : this(new JalririoManager("", ""))
        { }

        internal AuthenticationBridge(IJalririoManager jalririoManager)
        {
            _jalririoManager = jalririoManager;
        }

        public AuthenticationResult Authenticate(string environmentId, string login, string password)
        {
            // A null or empty login selects the token form, where password becomes AuthToken:
            // Authenticate("E1", "", "t") gives WebUserName "", WebUserPwd "" and AuthToken "t".
            if (!string.IsNullOrEmpty(login))
            {
                return Authenticate(new AuthenticationParameters(environmentId, login, password));
            }

            return Authenticate(new AuthenticationParameters(environmentId, password));
        }

        public bool Validate(string token)
        {
            return true;
        }

        public JalririoUser GetProfile(string login)
        {
            // Id is "A" followed by a new GUID, so each call returns a different Id for the same
            // login.
            return new JalririoUser() { Id = "A" + Guid.NewGuid().ToString(), Enabled = true, Username = login, Claims = new List<string>() };
        }

        public JalririoSession OpenSession()
        {
            return new JalririoSession();
        }

        public void CloseSession(JalririoSession session)
        {
        }

        private AuthenticationResult Authenticate(AuthenticationParameters authparams)
        {
            var result = new AuthenticationResult();
            // Declared outside the try so the catch can append whatever reply text arrived before
            // the failure, such as a reply that could not be deserialized.
            string response = "";
            try
            {
                string json = JsonConvert.SerializeObject(authparams);
                // A null environment is sent as an empty env value, and the value is escaped so
                // reserved characters can't split the query.
                response = _jalririoManager.CallSsp("macro", $"env={Uri.EscapeDataString(authparams.Environment ?? "")}&macro={MacroIds.Authentication.AuthenticationMacroId}", json);
                // An empty or "{}" reply leaves the default result: IsAuthenticated false and
                // Error null.
                if (!string.IsNullOrEmpty(response) && response != "{}")
                {
                    result =  JsonConvert.DeserializeObject<AuthenticationResult>(response);
                }
            }
            catch (Exception ex)
            {
                result.IsAuthenticated = false;
                result.Error = ex.Message + response;
            }

            return result;
        }
    }
}
