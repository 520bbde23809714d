/*
 * Holds the OpenID Connect settings read from the provider's JSON Parameters; Enabled, ClientId
 * and ClientSecret decide whether the login is wired up at all.
 */
namespace NORVEDEX.UAS.IdentityProvider.OIDC
{
    class OpenIdConnectConfig
    {
        public bool Enabled { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string Authority { get; set; }
        public string RedirectUri { get; set; }
        public string PostLogoutRedirectUri { get; set; }
        public string Scope { get; set; }
        public string Caption { get; set; }
        public string ResponseType { get; set; }
    }
}
