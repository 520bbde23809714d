/*
 * Plugs local and external sign-in into the IdentityServer3 user service. Before login it stops
 * the request if the configured signing certificate has less than a full day left, or if a "dtpx"
 * client request lacks an OpenID Connect nonce cookie. It may also route the login to the single
 * enabled external provider. Local logins authenticate an environment id, user name and password
 * and attach the returned tokens as claims. External logins take the subject and username from the
 * provider's claims. Both paths save the user with its claims, which GetProfileDataAsync later
 * issues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using IdentityServer3.Core;
using IdentityServer3.Core.Models;
using IdentityServer3.Core.Services;
using IdentityServer3.Core.Services.Default;
using Norvedex.Bridge.Authentication;
using Norvedex.UAS.DataComponent.Interfaces;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Norvedex.UAS.DataComponent.Entities;
using Norvedex.UAS.DataComponent.Configuration;
using Norvedex.WebServiceFactory.Extensions.Core;

namespace Norvedex.UAS.DataComponent.Stores
{
    public class UserServiceStore : UserServiceBase
    {
        /// <summary>
        /// Source of the configured identity providers, read on each pre-authentication to find the
        /// enabled ones.
        /// </summary>
        private readonly IIdentityProviderDataComponent _identityProviderDataComponent;
        private readonly IUserDataComponent _userDataComponent;
        /// <summary>
        /// OWIN context over the current request's environment, used to read the posted login form
        /// and the request cookies.
        /// </summary>
        private readonly IOwinContext _ctx;

        public UserServiceStore(IUserDataComponent userDataComponent, IIdentityProviderDataComponent identityProviderDataComponent, OwinEnvironmentService environment)
        {
            if (userDataComponent == null) throw new ArgumentNullException("userDataComponent");
            _userDataComponent = userDataComponent;
            _identityProviderDataComponent = identityProviderDataComponent;
            _ctx = new OwinContext(environment.Environment);
        }

        public override Task PreAuthenticateAsync(PreAuthenticationContext context)
        {
            // A missing or nearly expired signing certificate ends the login with an error result
            // before any other check.
            if (!IsValidCertificate())
            {
                context.AuthenticateResult = new AuthenticateResult("Your UAS certificate is out of date. Any connection to the application is impossible." +
                    "Please contact your administrator for renewal");
                return base.PreAuthenticateAsync(context);
            }

            // For the "dtpx" client, compared case-insensitively, the request must carry an
            // OpenIdConnect.nonce.* cookie; without one the flow stops with an error.
            if (context.SignInMessage != null && context.SignInMessage.ClientId != null && context.SignInMessage.ClientId.ToLower().Equals("dtpx") && noCookieOpenIdConnectNonce())
            {
                context.AuthenticateResult = new AuthenticateResult("No OpenIdConnectNonce Cookie Found , Please reconnect from the initial page");
                return base.PreAuthenticateAsync(context);
            }

            // From here on, an error result shows the login page again instead of an error page.
            context.ShowLoginPageOnErrorResult = true;
            // A provider counts as enabled only if its Parameters contain "Enabled" and that
            // value's string form is exactly "1". A null list from GetAll is treated as empty.
            List<IdentityProvider> identityProvider = (_identityProviderDataComponent.GetAll() ?? Enumerable.Empty<IdentityProvider>()).Where(x => (x.Parameters != null && x.Parameters.ContainsKey("Enabled") && x.Parameters["Enabled"].ToString() == "1")).ToList();
            // When exactly one provider is enabled and it is not "Jalririo", the sign-in message
            // is pointed at it through IdP and an "idp:" acr value, and the client id becomes
            // "dtpx". With none or several enabled, the login page appears as usual.
            if (identityProvider.Count == 1 && identityProvider[0].Name != "Jalririo")
            {
                context.SignInMessage.IdP = identityProvider[0].Name;
                context.SignInMessage.ClientId = "dtpx";
                context.SignInMessage.AcrValues = new List<string> { "idp:" + identityProvider[0].Name };
            }

            return base.PreAuthenticateAsync(context);
        }

        public override async Task AuthenticateExternalAsync(ExternalAuthenticationContext context)
        {
            // Same nonce-cookie rule as in pre-authentication, but here a failure surfaces as an
            // exception.
            if (context.SignInMessage != null && context.SignInMessage.ClientId != null && context.SignInMessage.ClientId.ToLower().Equals("dtpx") && noCookieOpenIdConnectNonce())
            {
                throw new ArgumentNullException("No OpenIdConnectNonce Cookie Found , Please reconnect from the initial page");
            }

            // The subject comes from a "sub" claim, matched case-insensitively, and falls back to
            // the provider's own user id.
            var subject = context.ExternalIdentity.Claims.FirstOrDefault(c => string.Equals(c.Type, Constants.ClaimTypes.Subject, StringComparison.CurrentCultureIgnoreCase))?.Value;
            if (subject == null) { subject = context.ExternalIdentity.ProviderId; }

            string username = "";
            // The username starts as the subject, and the name, email and login claims are tried
            // in that order only while it is empty. Example: with no sub claim and ProviderId
            // "abc", both subject and username become "abc".
            if (!string.IsNullOrEmpty(subject)) { username = subject; }
            if (string.IsNullOrEmpty(username)) { username = context.ExternalIdentity.Claims.FirstOrDefault(c => string.Equals(c.Type, "name", StringComparison.CurrentCultureIgnoreCase))?.Value; }
            if (string.IsNullOrEmpty(username)) { username = context.ExternalIdentity.Claims.FirstOrDefault(c => string.Equals(c.Type, "email", StringComparison.CurrentCultureIgnoreCase))?.Value; }
            if (string.IsNullOrEmpty(username)) { username = context.ExternalIdentity.Claims.FirstOrDefault(c => string.Equals(c.Type, "login", StringComparison.CurrentCultureIgnoreCase))?.Value; }

            // Because username starts from subject, this fails exactly when no subject was found.
            if (string.IsNullOrEmpty(subject) || string.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException("Please configure your claims correctly. By default, Jalririo looks for Sub Claims, and after by order name,email and login");
            }

            var externalIdentityClaims = context.ExternalIdentity.Claims.ToList();

            // The result keeps every claim the external provider supplied.
            context.AuthenticateResult = new AuthenticateResult(subject, username, externalIdentityClaims, context.ExternalIdentity.Provider, Constants.AuthenticationMethods.External);

            // An existing user stored under this subject is reused. Otherwise a new enabled user
            // is built, with Provider and ProviderId taken from claims whose lower-cased type is
            // "provider" or "providerid".
            User user = _userDataComponent.Get(subject) ?? new User()
            {
                Username = username,
                Enabled = true,
                Subject = subject,
                Provider = externalIdentityClaims.FirstOrDefault(c => c.Type.ToLowerInvariant() == "provider")?.Value,
                ProviderId = externalIdentityClaims.FirstOrDefault(c => c.Type.ToLowerInvariant() == "providerid")?.Value,
                Claims = externalIdentityClaims
            };
            // An existing user's claims are also replaced with the latest external ones before the
            // user is written back through Insert.
            user.Claims = externalIdentityClaims;
            _userDataComponent.Insert(user);
        }


        public override async Task AuthenticateLocalAsync(LocalAuthenticationContext context)
        {
            // The environment id is not part of the IdentityServer login context, so it is read
            // from the posted login form.
            var form = await _ctx.Request.ReadFormAsync();
            string environmentId = form["environmentId"];
            User user = await ValidateLocalCredentials(context, environmentId, context.UserName, context.Password);
            // A null Error means success, and the result then carries the claims set during
            // validation.
            context.AuthenticateResult = user.Error == null ? new AuthenticateResult(user.Subject, user.Username, user.Claims, "norvedex", Constants.AuthenticationMethods.Password) : new AuthenticateResult(user.Error);
        }


        private async Task<User> ValidateLocalCredentials(LocalAuthenticationContext context, string environmentId, string username, string password)
        {
            // Blank user that carries an error message back to AuthenticateLocalAsync.
            User user = new User();
            if (context.SignInMessage != null && context.SignInMessage.ClientId != null && context.SignInMessage.ClientId.ToLower().Equals("dtpx") && noCookieOpenIdConnectNonce())
            {
                user.Error = "003 - No OpenIdConnectNonce Cookie Found , Please reconnect from the initial page   ";
                return user;
            }
            AuthenticationResult authenticationResult = await _userDataComponent.Authenticate(environmentId, username, password);
            if (authenticationResult.IsAuthenticated)
            {
                // On success the stored user is looked up by login name; if none exists, a new
                // enabled user is made with the login name as its subject.
                User user1 = _userDataComponent.Get(username) ?? new User()
                {
                    Username = username,
                    Enabled = true,
                    Subject = username
                };

                user = user1;
                // Any stored claims are replaced by the environment id and the token, login,
                // person and web user from the authentication result, so later profile requests
                // issue these values.
                user.Claims = new List<Claim>()
                {
                    new Claim("JALRIRIO_ENVIRONMENT_ID", environmentId),
                    new Claim("JALRIRIO_AUTH_TOKEN",authenticationResult.AuthToken),
                    new Claim("JALRIRIO_AUTH_LOGIN", authenticationResult.AuthenticatedLogin),
                    new Claim("JALRIRIO_AUTH_PERSON",authenticationResult.AuthenticatedPerson),
                    new Claim("JALRIRIO_AUTH_WEBUSER",authenticationResult.AuthenticatedWebUser)
                };
                _userDataComponent.Insert(user);
                return user;
            }

            // The detailed error goes only to the log, and the user sees a generic message.
            if (!string.IsNullOrEmpty(authenticationResult.Error))
            {
                user.Error = "001 - Invalid credentials or account locked. Please contact your administrator.";
                PluginContainer.GetService<WebServiceFactory.Interfaces.IServiceProvider>().Logger.Error(this.GetType(), authenticationResult.Error, "UAS Error");
            }
            return user;
        }

        public override async Task GetProfileDataAsync(ProfileDataRequestContext context)
        {
            // Subject and the first username candidate both come from the "sub" claim, matched
            // case-sensitively here, unlike the later lookups.
            string subject = context.Subject.Claims.FirstOrDefault(c => c.Type == "sub")?.Value;
            string username = context.Subject.Claims.FirstOrDefault(c => c.Type == "sub")?.Value;
            if (string.IsNullOrEmpty(username)) { username = context.Subject.Claims.FirstOrDefault(c => string.Equals(c.Type, "name", StringComparison.CurrentCultureIgnoreCase))?.Value; }
            if (string.IsNullOrEmpty(username)) { username = context.Subject.Claims.FirstOrDefault(c => string.Equals(c.Type, "email", StringComparison.CurrentCultureIgnoreCase))?.Value; }
            if (string.IsNullOrEmpty(username)) { username = context.Subject.Claims.FirstOrDefault(c => string.Equals(c.Type, "login", StringComparison.CurrentCultureIgnoreCase))?.Value; }

            // Without a sub claim, no claims are issued.
            if (subject != null)
            {
                // A stored user's saved claims are issued. For an unknown subject, the incoming
                // subject claims are issued instead, and that new user is not saved.
                User user = _userDataComponent.Get(subject) ?? new User()
                {
                    Username = username,
                    Enabled = true,
                    Subject = subject,
                    Claims = context.Subject.Claims
                };
                context.IssuedClaims = user.Claims;

            }

        }

        private bool noCookieOpenIdConnectNonce()
        {
            bool retour = false;
            // True when no request cookie name begins with "OpenIdConnect.nonce.".
            if (!_ctx.Request.Cookies.Where(v => v.Key.StartsWith("OpenIdConnect.nonce.")).Any())
            {
                retour = true;
            }
            return retour;
        }

        private bool IsValidCertificate()
        {
            // The certificate is named in the UAS configuration and matched by friendly name in
            // the local machine's personal store.
            AuthenticationElement authenticationElement = PluginContainer.GetService<WebServiceFactory.Interfaces.IServiceProvider>().GetConfiguration<UasConfiguration>().AuthenticationElement;
            System.Security.Cryptography.X509Certificates.X509Store store = new System.Security.Cryptography.X509Certificates.X509Store(
                                                             System.Security.Cryptography.X509Certificates.StoreName.My,
                                                             System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine);
            store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadOnly);

            System.Security.Cryptography.X509Certificates.X509Certificate2Enumerator enumerator = store.Certificates.GetEnumerator();

            while (enumerator.MoveNext())
            {
                var certificate = enumerator.Current;
                if (certificate.FriendlyName == authenticationElement.SigningCertificate.Name)
                {
                    // TimeSpan.Days truncates, so a certificate needs at least one full day left:
                    // 30 hours remaining gives 1 and passes, while 20 hours gives 0 and fails. If
                    // no matching certificate qualifies, the method returns false.
                    if ((certificate.NotAfter - DateTime.Now).Days > 0)
                    { return true; }
                }
            }
            return false;
        }


    }
}
