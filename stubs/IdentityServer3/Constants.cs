// Stand-in for IdentityServer3 (IdentityServer3.Core.Constants): the protocol names the project and the
// framework's models use.
namespace IdentityServer3.Core
{
    public static class Constants
    {
        /// <summary>Name given to users signed in with the framework's own (local) login.</summary>
        public const string BuiltInIdentityProvider = "idsrv";
        public const string PrimaryAuthenticationType = "idsrv";
        /// <summary>Sign-in type the external providers' middleware sign their users in as.</summary>
        public const string ExternalAuthenticationType = "idsrv.external";
        public const int SignInMessageThreshold = 3;

        public static class ClaimTypes
        {
            public const string Subject = "sub";
            public const string Name = "name";
            public const string Role = "role";
            public const string Scope = "scope";
            public const string ClientId = "client_id";
            public const string AuthenticationMethod = "amr";
            public const string IdentityProvider = "idp";
            public const string AuthenticationTime = "auth_time";
        }

        public static class AuthenticationMethods
        {
            public const string Password = "password";
            public const string External = "external";
        }

        public static class TokenTypes
        {
            public const string AccessToken = "access_token";
            public const string IdentityToken = "id_token";
        }

        /// <summary>Claim types the framework sets itself; a user service's claims of these types are not copied.</summary>
        public static readonly string[] OidcProtocolClaimTypes =
        {
            ClaimTypes.Subject, ClaimTypes.AuthenticationMethod, ClaimTypes.IdentityProvider, ClaimTypes.AuthenticationTime,
            "aud", "iss", "exp", "nbf", "iat", "nonce", "at_hash", "c_hash", "azp", "jti", "acr", "sid"
        };
    }
}
