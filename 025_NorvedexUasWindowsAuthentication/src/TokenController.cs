/*
 * Handles POST api/token. It reads the raw form body, takes the "code" value and looks it up
 * through UserCacheIdentities. It returns the stored Windows user info as JSON, or a JSON null
 * when nothing matches.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Web.Http;
using log4net;
using Norvedex.UAS.Owin.Security.Windows.Models;
using Newtonsoft.Json;

namespace Norvedex.Uas.WindowsAuthenticationService
{
    [RoutePrefix("api/token")]
    public class TokenController : ApiController
    {
        private UserCacheIdentities cacheIdentities { get; set; }

        [HttpPost]
        [Route]
        public async Task<IHttpActionResult> Post()
        {
            // A new cache is built and initialized on every request. GetAsync depends on
            // Initialize having set its store first.
            cacheIdentities = new UserCacheIdentities();
            cacheIdentities.Initialize();

            ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            log.Info("TokenController Post is started - Host : " + Dns.GetHostName());

            var formData = new StreamReader(Request.GetOwinContext().Request.Body).ReadToEnd();
            // The body is split on '&' and then on '='. For example, "code=abc&state=1" gives
            // {code: abc, state: 1}. Values are not URL-decoded. A pair without '=' throws when
            // parts[1] is read, and a repeated key makes ToDictionary throw.
            var allParameters = formData.Split('&').Select(parameter => parameter.Split('=')).ToDictionary(parts => parts[0], parts => parts[1]);

            if (allParameters.Count < 1)
            {
                throw new ArgumentNullException();
            }
            if (!allParameters.ContainsKey("code"))
            {
                throw new NotSupportedException("code is required");
            }
            var code = allParameters["code"];

            log.Info("TokenController Post Code is " + code + " - Host : " + Dns.GetHostName());
            // Returns null when no token exists for this code.
            WindowsUserInfo userInfo = await cacheIdentities.GetAsync(code);
            string userString = (userInfo == null) ? "null" : JsonConvert.SerializeObject(userInfo);
            log.Info("TokenController UserInfo :  " + userString);

            // The result is serialized as-is, so an unknown code produces a JSON null body with a
            // success status.
            return Json(userInfo);
        }
    }
}
