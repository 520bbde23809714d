/*
 * Checks the sign-in user service: each test publishes settings, starts the configuration from
 * them, and builds user services over in-memory data components and an OWIN environment whose
 * request body holds a login form. A correct password and one differing only in letter case are
 * tried in separate services. The first must give a principal with subject, identity provider,
 * method and environment claims; the second an invalid-credentials error that is also logged. A
 * profile request for the same subject must then return the claims stored at sign-in, which ties
 * GetProfileDataAsync to what AuthenticateLocalAsync kept.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using IdentityServer3.Core.Models;
using IdentityServer3.Core.Services;
using Norvedex.Bridge.Authentication;
using Norvedex.UAS.DataComponent.InMemory.Store;
using Norvedex.UAS.DataComponent.Stores;
using Xunit;

namespace UasData.Tests
{
    /// <summary>The sign-in server's user service: local sign-in through the authentication bridge (core stand-in) and the profile.</summary>
    [Collection("core")]
    public class UserServiceTests
    {
        /// <summary>
        /// Posted as the environment id in the login form and expected back unchanged as the
        /// environment claim.
        /// </summary>
        private const string Production = "Ev1Prod00001";

        /// <summary>The user service of a request posting the login form with these fields.</summary>
        private static UserServiceStore ForLoginForm(string form) =>
            new UserServiceStore(new InMemoryUserDataComponent(new AuthenticationBridge()), new InMemoryIdentityProviderDataComponent(),
                new OwinEnvironmentService(new Dictionary<string, object>
                {
                    ["owin.RequestBody"] = new MemoryStream(Encoding.UTF8.GetBytes(form)),
                    ["owin.RequestHeaders"] = new Dictionary<string, string[]>()
                }));

        [Fact]
        public async Task SignsInThroughTheBridge_AndGivesTheProfileClaims()
        {
            // Start rewrites config.json and clears the cached instance of the sign-in
            // configuration service, so this test reads the settings it publishes here and not
            // ones left by an earlier test.
            Uas.Start(Uas.Published());

            var good = new LocalAuthenticationContext { UserName = "mary", Password = "Spring-2024", SignInMessage = new SignInMessage { ClientId = "JalririoAPI" } };
            // Each attempt gets a new store with its own form body; both post the same
            // environment, so only the password differs.
            await ForLoginForm("environmentId=" + Production).AuthenticateLocalAsync(good);
            var wrong = new LocalAuthenticationContext { UserName = "mary", Password = "spring-2024", SignInMessage = new SignInMessage { ClientId = "JalririoAPI" } };
            await ForLoginForm("environmentId=" + Production).AuthenticateLocalAsync(wrong);

            // The error message is passed so a failed assertion shows why authentication failed.
            Assert.False(good.AuthenticateResult.IsError, good.AuthenticateResult.ErrorMessage);
            var user = good.AuthenticateResult.User;
            Assert.Equal("mary", user.FindFirst("sub").Value);
            Assert.Equal("norvedex", user.FindFirst("idp").Value);
            Assert.Equal("password", user.FindFirst("amr").Value);
            Assert.Equal(Production, user.FindFirst("JALRIRIO_ENVIRONMENT_ID").Value);
            Assert.Equal("Pe1Mary00001", user.FindFirst("JALRIRIO_AUTH_PERSON").Value);
            // The two passwords differ only in the case of one letter, so this shows the
            // credential check is case-sensitive; the message starts with a numeric code.
            Assert.StartsWith("001 - Invalid credentials", wrong.AuthenticateResult.ErrorMessage);
            // LoggedMessages sees only events held by log4net memory appenders.
            Assert.Contains(Uas.LoggedMessages(), m => m.EndsWith("Invalid login name or password"));

            // The profile gives the claims the user was stored with at sign-in.
            var profile = new ProfileDataRequestContext(new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim("sub", "mary") })), null, "UserInfoEndpoint");
            // The form is empty here, so the claims can only come from what the sign-in stored for
            // this subject.
            await ForLoginForm("").GetProfileDataAsync(profile);
            // Both the set and the order of issued claims are fixed; sub, idp and amr are not
            // among them.
            Assert.Equal(new[] { "JALRIRIO_ENVIRONMENT_ID", "JALRIRIO_AUTH_TOKEN", "JALRIRIO_AUTH_LOGIN", "JALRIRIO_AUTH_PERSON", "JALRIRIO_AUTH_WEBUSER" },
                profile.IssuedClaims.Select(c => c.Type));
            // The same token value proves the profile returns the stored sign-in claims rather
            // than issuing new ones.
            Assert.Equal(user.FindFirst("JALRIRIO_AUTH_TOKEN").Value, profile.IssuedClaims.Single(c => c.Type == "JALRIRIO_AUTH_TOKEN").Value);
        }

        [Fact]
        public async Task EverySignIn_IsRefusedWithoutAValidSigningCertificate()
        {
            Uas.Start(Uas.Published());
            var context = new PreAuthenticationContext { SignInMessage = new SignInMessage { ClientId = "JalririoAPI" } };

            await ForLoginForm("").PreAuthenticateAsync(context);

            Assert.StartsWith("Your UAS certificate is out of date.", context.AuthenticateResult.ErrorMessage);
            // False means the error is shown on its own rather than on the login page.
            Assert.False(context.ShowLoginPageOnErrorResult);
        }
    }
}
