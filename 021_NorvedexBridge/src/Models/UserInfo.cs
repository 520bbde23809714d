/*
 * Maps the JSON keys JALRIRIO_AUTH_LOGIN, JALRIRIO_AUTH_TOKEN, JALRIRIO_AUTH_PERSON and
 * JALRIRIO_ENVIRONMENT_ID to properties for the login, token, person and environment id.
 */
using Newtonsoft.Json;

namespace Norvedex.Bridge.Models
{
	public class UserInfo
	{
		[JsonProperty("JALRIRIO_AUTH_LOGIN")]
		public string JalririoAuthLogin { get; set; }

		[JsonProperty("JALRIRIO_AUTH_TOKEN")]
		public string JalririoAuthToken { get; set; }

		[JsonProperty("JALRIRIO_AUTH_PERSON")]
		public string JalririoAuthPerson { get; set; }

		[JsonProperty("JALRIRIO_ENVIRONMENT_ID")]
		public string JalririoEnvironmentId { get; set; }
	}
}
