/*
 * Declares the contract for wiring a Jalririo client's cookie and OpenID Connect sign-in into an
 * OWIN application.
 */
using Owin;

namespace Norvedex.UAS.Client.Owin
{
    public interface IUasClientOwin
    {
        void ConfigureJalririoClient(IAppBuilder app, string clientId, string clientSecret, string scope, string redirectUri, string postLogoutRedirectUri);
    }
}
