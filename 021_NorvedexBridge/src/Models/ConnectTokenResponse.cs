/*
 * Maps the token endpoint's snake_case JSON fields onto properties; expires_in is kept as a string
 * and is not parsed.
 */
namespace Norvedex.Bridge.Models
{
	using Newtonsoft.Json;

	public class ConnectTokenResponse
	{
		[JsonProperty(PropertyName = "access_token")]
		public string AccessToken { get; set; }

		[JsonProperty(PropertyName = "expires_in")]
		public string ExpiresIn { get; set; }

		[JsonProperty(PropertyName = "token_type")]
		public string TokenType { get; set; }
	}
}
