/*
 * Answers a GET on api/connect for a caller whose Windows identity the OWIN pipeline has already
 * set. An authenticated caller gets a fresh one-off code, and GetToken's result is stored under
 * that code in UserCacheIdentities. The code is then appended to an allowed redirect_uri or
 * returned in a plain-text reply. GetToken looks the account up in the domain directory, keeps the
 * groups IsInGroup lets through and caps them at MaxWindowsRoles. The filter and cap are static
 * and are reloaded from app settings each time a controller is built, so all requests share the
 * last values read.
 */
using System;
using System.Configuration;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Claims;
using System.Security.Principal;
using System.Web.Http;
using log4net;
using Norvedex.UAS.DataComponent;
using Norvedex.UAS.Extensions.Core;
using Norvedex.UAS.Owin.Security.Windows.Models;

namespace Norvedex.Uas.WindowsAuthenticationService
{
    [RoutePrefix("api/connect")]
    public class ConnectController : ApiController
    {
        static ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Group names a user's group must match exactly to be kept; an empty array keeps every
        /// group. Set from WindowsRoles, so "A;B,C" gives A, B and C.
        /// </summary>
        public static string[] WindowsRolesFilter { get; set; } = new string[] { };
        /// <summary>
        /// Upper bound on the groups put in a token; 0, the value when MaxWindowsRoles is unset,
        /// means no bound.
        /// </summary>
        public static int MaxWindowsRoles { get; set; }
        private UserCacheIdentities cacheIdentities { get; set; }

        public ConnectController()
        {
            // A non-numeric MaxWindowsRoles makes int.Parse throw, so the controller cannot be
            // built.
            MaxWindowsRoles =
                !string.IsNullOrEmpty(ConfigurationManager.AppSettings["MaxWindowsRoles"]) ?
                    int.Parse(ConfigurationManager.AppSettings["MaxWindowsRoles"]) : 0;
            _log.Info(string.Format("MaxWindowsRole : {0}", MaxWindowsRoles));

            // When WindowsRoles is unset, the static filter keeps whatever value it already holds.
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["WindowsRoles"]))
            {
                WindowsRolesFilter = ConfigurationManager.AppSettings["WindowsRoles"].Split(';', ',', '|');
                _log.Info("WindowsRolesFilter : " + ConfigurationManager.AppSettings["WindowsRoles"]);
            }
        }

        /// <summary>
        /// A new converter is made on every access; its Convert is applied to the subject and to
        /// each group name.
        /// </summary>
        public IUserNameConverter UserNameConverter => new UserNameConverter();

        /// <summary>The addresses a code or a refusal may be sent back to: the setting RedirectUris, ';', ',' or '|' separated.</summary>
        private static string[] RedirectUris => (ConfigurationManager.AppSettings["RedirectUris"] ?? "").Split(new[] { ';', ',', '|' }, StringSplitOptions.RemoveEmptyEntries);

        [HttpGet]
        [Route]
        public IHttpActionResult Get()
        {
            try
            {
                // The cache is created and initialized on every request, before a code can be
                // stored in it.
                cacheIdentities = new UserCacheIdentities();
                cacheIdentities.Initialize();

                _log.Info("Connect Controller Get with Host : " + Dns.GetHostName());

                var owinContext = Request.GetOwinContext();
                // An absent redirect_uri is allowed, but a present one must equal an entry of
                // RedirectUris exactly. With the setting empty, every supplied redirect_uri gets a
                // 400.
                if (!string.IsNullOrEmpty(owinContext.Request.Query["redirect_uri"]) && !RedirectUris.Contains(owinContext.Request.Query["redirect_uri"]))
                    return BadRequest("redirect_uri is not allowed");
                if (owinContext.Request.User.Identity.IsAuthenticated)
                {
                    _log.Info("User " + owinContext.Request.User.Identity.Name + " is authenticated ");

                    // A new GUID as 32 hex digits without hyphens; it is the key the cached user
                    // info is stored under.
                    var code = Guid.NewGuid().ToString("N");
                    IIdentity ClaimsIdentity = owinContext.Request.User.Identity;
                    WindowsUserInfo WindowsIdentity = GetToken(ClaimsIdentity, owinContext.Request.Query["state"]);
                    _log.Info("User : " + owinContext.Request.User.Identity.Name + " Token : " + Newtonsoft.Json.JsonConvert.SerializeObject(WindowsIdentity));
                    cacheIdentities.Insert(code, WindowsIdentity);

                    // Redirection
                    if (!string.IsNullOrEmpty(owinContext.Request.Query["redirect_uri"]))
                    {
                        // For redirect_uri R, code C and state S the target is R?code=C&state=S;
                        // with no state it is R?code=C.
                        var redirectUrl = owinContext.Request.Query["redirect_uri"] +
                                          "?code=" + code +
                                          (!string.IsNullOrEmpty(owinContext.Request.Query["state"])
                                              ? "&state=" + owinContext.Request.Query["state"]
                                              : "");

                        _log.Info("Url redirection " + redirectUrl);

                        return Redirect(redirectUrl);
                    }

                    // Without redirect_uri, the code, converted name and groups are returned as
                    // text with status 200.
                    var response = "User code:" + code + " identity:" + UserNameConverter.Convert(ClaimsIdentity.Name) + " roles:" + string.Join(",", WindowsIdentity.WindowsPrincipalGroup);
                    _log.Info(response);
                    return Ok(response);
                }
                else if (!string.IsNullOrEmpty(owinContext.Request.Query["redirect_uri"]))
                {
                    // An unauthenticated caller with an allowed redirect_uri is sent back with
                    // error=access_denied and the same state, instead of getting a 401.
                    var redirectUrl = owinContext.Request.Query["redirect_uri"] +
                                     "?error=access_denied" +
                                      (!string.IsNullOrEmpty(owinContext.Request.Query["state"])
                                          ? "&state=" + owinContext.Request.Query["state"]
                                          : "");

                    _log.Info("Url redirection " + redirectUrl);

                    return Redirect(redirectUrl);
                }

                _log.Error("User is Unauthorized");
            }
            catch (Exception e)
            {
                _log.Error(e.Message);
                _log.Error(e.StackTrace);
                // The exception is logged and rethrown, so the caller sees the failure rather than
                // the 401 below.
                throw;
            }

            // Reached only when the caller is unauthenticated and gave no redirect_uri.
            return Unauthorized();
        }

        private WindowsUserInfo GetToken(IIdentity identity, string state)
        {
            // The identity is used as a WindowsIdentity: its Name finds the directory account and
            // its Token fills AccessToken.
            var wi = (WindowsIdentity)identity;
            if (wi == null)
            {
                throw new NotSupportedException();
            }

            // With no domain name given, the context binds to the domain the host belongs to.
            using (var pc = new PrincipalContext(ContextType.Domain))
            {
                // When no account matches, user is null, so the group list stays null and the
                // directory fields below stay unset.
                var user = UserPrincipal.FindByIdentity(pc, wi.Name);

                // Mono's WindowsIdentity has no Groups: the user's groups are the directory's, by account name.
                var lstUserGroup = user?.GetAuthorizationGroups().Select(group => (IdentityReference)new NTAccount(group.SamAccountName))
                    .Where(IsInGroup)
                    .Select(gr => gr.Value + ":" + UserNameConverter.Convert(gr.Translate(typeof(NTAccount)).ToString()));

                // Take keeps the first MaxWindowsRoles groups in the order the directory returns
                // them; with 10 matching groups and a cap of 3, three are kept.
                if (MaxWindowsRoles > 0)
                {
                    lstUserGroup = lstUserGroup?.Take(MaxWindowsRoles);
                }
                // ToList runs the deferred query now, while pc is still open, so group lookups and
                // name translations happen inside the using block and the token holds a list.
                lstUserGroup = lstUserGroup?.ToList();

                var claims = new WindowsUserInfo
                {
                    Subject = UserNameConverter.Convert(identity.Name),
                    // Mono's WindowsIdentity has no AccessToken: Token is the same handle.
                    AccessToken = wi.Token.ToString(),
                    ExpiresIn = 1800,
                    Scope = "",
                    State = state,
                    TokenType = "Windows",
                    WindowsPrincipalGroup = lstUserGroup
                };
                if (user != null)
                {
                    claims.EmailAddress = user.EmailAddress;
                    claims.GivenName = user.GivenName;
                    claims.MiddleName = user.MiddleName;
                    claims.Surname = user.Surname;
                    claims.VoiceTelephoneNumber = user.VoiceTelephoneNumber;
                    claims.EmployeeId = user.EmployeeId;
                    claims.DisplayName = user.DisplayName;
                    claims.AccountExpirationDate = user.AccountExpirationDate;
                    claims.Description = user.Description;
                    claims.SamAccountName = user.SamAccountName;
                }
                return claims;
            }
        }

        /// <summary>
        /// Filter test for one group: true when no filter is configured or the translated name is
        /// listed.
        /// </summary>
        private static bool IsInGroup(IdentityReference identityReference)
        {
            var isInGroup = false;
            try
            {
                // Translate can throw when the name does not resolve; that is caught below.
                string groupName = identityReference.Translate(typeof(NTAccount)).Value;

                isInGroup = WindowsRolesFilter == null || WindowsRolesFilter?.Length == 0 ||
                            WindowsRolesFilter.Contains(groupName);
            }
            catch (Exception e)
            {
                // The group's raw value is logged and isInGroup stays false, so an unresolvable
                // group drops only itself from the list.
                _log.Error(identityReference.Value);
                _log.Error(e.Message);
            }

            return isInGroup;
        }
    }
}
