/*
 * Sends one blocking HTTP request and returns the response body as text. It uses GET when data is
 * empty and a UTF-8 form-encoded POST otherwise.
 */
using System;
using System.Configuration;
using System.Net.Http;
using System.Text;

namespace Norvedex.Bridge.Core
{
	public static class WebUtils
	{
		public static string CallUrl(string url, string data = "", string acceptHeader = "application/xml",
			TimeSpan? timeout = default(TimeSpan?))
		{
			// The timeout comes from MwasClientTimeout in seconds, so "30" gives 30 s, and a
			// missing or non-numeric value gives 3600 s.
			if (timeout == null)
			{
				int t;
				if (Int32.TryParse(ConfigurationManager.AppSettings["MwasClientTimeout"], out t))
				{
					timeout = TimeSpan.FromSeconds(t);
				}
				else
				{
					timeout = TimeSpan.FromSeconds(3600);
				}
			}

			using (var client = new HttpClient())
			{
				client.Timeout = timeout.Value;
				client.DefaultRequestHeaders.Add("Accept", acceptHeader);
				HttpResponseMessage response;
				if (string.IsNullOrEmpty(data))
				{
					response = client.GetAsync(url).Result;
				}
				else
				{
					response = client.PostAsync(url, new StringContent(data, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
				}

				// The status code is not checked, so the body of any response is returned.
				return response.Content.ReadAsStringAsync().Result;
			}
		}
	}
}
