/*
 * Token validation reply; JSON "exp" maps to ExpireAt, and Message matches by name.
 */
using Newtonsoft.Json;

namespace Norvedex.WebServiceFactory.Owin
{
    public class ValidationTokenResponse
    {
        [JsonProperty("exp")]
        public string ExpireAt { get; set; }

        public string Message { get; set; }
    }
}
