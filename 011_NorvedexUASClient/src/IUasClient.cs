/*
 * Declares a client for an OAuth2/OpenID Connect token service. Each token grant comes in two
 * forms: one hands back the raw HTTP response, and the Async form hands back a parsed
 * TokenResponse.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace Norvedex.UAS.Client
{
    public interface IUasClient
    {
        /// <summary>
        /// Returns the response unread. The caller must check its status and read the body.
        /// </summary>
        Task<HttpResponseMessage> AuthenticateAuthorizationCode(string code, string redirectUri);
        /// <summary>
        /// Returns the deserialized token body. In UasClient, a non-success status throws instead
        /// of returning.
        /// </summary>
        Task<TokenResponse> AuthenticateAuthorizationCodeAsync(string code, string redirectUri);

        Task<HttpResponseMessage> AuthenticateClientCredentials(string clientId, string clientSecret, string scopes);
        Task<TokenResponse> AuthenticateClientCredentialsAsync(string clientId, string clientSecret, string scopes);

        Task<HttpResponseMessage> AuthenticateRessourceOwner(string clientId, string clientSecret, string scopes,
            string username, string password);

        Task<TokenResponse> AuthenticateRessourceOwnerAsync(string clientId, string clientSecret, string scopes,
            string username, string password);
        
        /// <summary>
        /// Only the raw form exists for refresh, validation, userinfo and discovery, so callers
        /// parse those replies themselves.
        /// </summary>
        Task<HttpResponseMessage> RefreshToken(string refreshToken);
        Task<HttpResponseMessage> ValidateBearerToken(string accessToken);

        Task<HttpResponseMessage> GetUserInfo(string accessToken);

        /// <summary>
        /// In UasClient, this runs the password grant and then validates the access token it
        /// received.
        /// </summary>
        Task<HttpResponseMessage> ValidateJalririoBasic(string clientId, string clientSecret, string scopes,
            string username, string password);

        Task<HttpResponseMessage> GetDiscoveryEndpoint();
    }
}
