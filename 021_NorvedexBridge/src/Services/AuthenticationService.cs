/*
 * Talks to an authentication server at UasUrl. GetUasToken exchanges user and client credentials
 * for an access token, and GetUserInfo sends that token as a bearer credential to fetch the user's
 * profile. Each call builds and disposes its own HttpClient and blocks on the task's Result.
 */
namespace Norvedex.Bridge.Services
{
	using System.Collections.Generic;
	using System.Net.Http;
	using Models;
	using Newtonsoft.Json;

	public class AuthenticationService
	{
		public AuthenticationService(string uasUrl)
		{
			this.UasUrl = uasUrl;
		}

		public string UasUrl { get; set; }

		public string GetUasToken(string scopes, string userName, string userPassword, string clientId, string clientSecret, string environmentId)
		{
			using(var client = new HttpClient())
			{
				// Password-grant form post; the environmentId field is sent alongside the standard
				// OAuth fields.
				var httpResponseMessage = client.PostAsync(this.UasUrl + "/connect/token",
					new FormUrlEncodedContent(new[]
					{
						new KeyValuePair<string, string>("grant_type", "password"),
						new KeyValuePair<string, string>("scope", scopes),
						new KeyValuePair<string, string>("username", userName),
						new KeyValuePair<string, string>("password", userPassword),
						new KeyValuePair<string, string>("client_id", clientId),
						new KeyValuePair<string, string>("client_secret", clientSecret),
						new KeyValuePair<string, string>("environmentId", environmentId),
					})).Result;
				// A non-success status throws here, before the body is read.
				httpResponseMessage.EnsureSuccessStatusCode();

				var response = httpResponseMessage.Content.ReadAsStringAsync().Result;

				return JsonConvert.DeserializeObject<ConnectTokenResponse>(response).AccessToken;
			}
		}

		public UserInfo GetUserInfo(string uasAccessToken)
		{
			using(var client = new HttpClient())
			{
				client.DefaultRequestHeaders.Add("Authorization", "Bearer " + uasAccessToken);
				var httpResponseMessage = client.GetAsync(this.UasUrl + "/connect/userinfo").Result;

				// Only 401 becomes null; for any other status the body is deserialized as it
				// stands.
				if(httpResponseMessage.StatusCode == System.Net.HttpStatusCode.Unauthorized)
				{
					return null;
				}

				var responseContent = httpResponseMessage.Content.ReadAsStringAsync().Result;

				return JsonConvert.DeserializeObject<UserInfo>(responseContent);
			}
		}
	}
}
