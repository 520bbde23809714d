/*
 * Drives an application server over HTTP. FindSession and GetMwasNode locate a server node, and
 * TryOpenSession finds or opens a session and stores its token. CallMacro and the two async
 * wrappers run macros inside that session, and the close and discard calls end it.
 * JalririoSessionToken is the shared state, so TryOpenSession, or setting the token directly, must
 * come before the macro and close calls. Each method creates and disposes its own HttpClient,
 * blocks on Result, throws through EnsureSuccessStatusCode on a non-success status, and puts the
 * security key on each URL as skey.
 */
namespace Norvedex.Bridge.Services
{
	using System;
	using System.Linq;
	using System.Net;
	using System.Net.Http;
	using System.Text;
	using Models;
	using Newtonsoft.Json;

	/// <summary>
	/// Wraps the application server endpoints for one session, and JalririoSessionToken is the session
	/// every later call acts on.
	/// </summary>
	public class JalririoService
	{
		/// <summary>
		/// Macro id that both async wrappers hand to CallMacro; the macro that actually runs is
		/// named inside the JSON payload they send as data.
		/// </summary>
		private const string AsyncMacro = "0E3D0EC45BF41DDD";

		/// <summary>
		/// Base URL that every instance request is appended to.
		/// </summary>
		public string MwasUrl { get; }

		public string SecurityKey { get; }

		/// <summary>
		/// Sent in the body of CallMacro and the close calls; TryOpenSession resets it to empty
		/// before asking for a new token.
		/// </summary>
		public string JalririoSessionToken { get; set; }

		public JalririoService(string mwasUrl, string securityKey)
		{
			this.MwasUrl = mwasUrl;
			this.SecurityKey = securityKey;
		}

		/// <summary>
		/// Static lookup on the portal URL. It returns the token of an existing session for the
		/// person, profile and access mode, or, when there is none, whatever the node lookup
		/// returns. dataLanguage and guiLanguage are used only by that fallback.
		/// </summary>
		public static string FindSession(string sspUrl, string securityKey, string environment, string dataLanguage, string guiLanguage, string profile, string personId, string accessMode, bool useJalririoApiMwas = false)
		{
			string response;
			using(var client = new HttpClient())
			{
				// prm packs person, profile and access mode into one value separated by
				// semicolons, in that order.
				var requestUrl = sspUrl + "/findsession.mgsp?skey=" + securityKey + "&prm=" + personId + ";" + profile + ";" + accessMode + "&env=" + environment;
				if(useJalririoApiMwas)
				{
					requestUrl += "&wtgt=hopexapimwas";
				}

				var httpResponseMessage = client.GetAsync(requestUrl).Result;
				httpResponseMessage.EnsureSuccessStatusCode();

				response = httpResponseMessage.Content.ReadAsStringAsync().Result;
			}

			// An empty body, or one without the info marker, means no session was found, so the
			// raw mwasnode.mgsp body is returned instead.
			if(string.IsNullOrWhiteSpace(response) || !response.Contains("##INFOS##"))
			{
				return GetMwasNode(sspUrl, securityKey, environment, dataLanguage, guiLanguage, profile);
			}

			// The token is whatever follows the last '#': for a body ending in ##INFOS##ENV#DB#abc
			// the result is abc.
			return response.Substring(response.LastIndexOf('#') + 1);
		}

	    /// <summary>
	    /// Sets JalririoSessionToken and returns true when a token is obtained, and returns false when
	    /// it stays empty after the retries.
	    /// </summary>
	    public bool TryOpenSession(MwasSettings mwasSettings, MwasSessionConnectionParameters mwasSessionConnectionParameters, int nbRetry = 5, TimeSpan? durationBeforeRetry = null, bool findSession = false, bool useJalririoApiMwas = false)
		{
			// With findSession set, an existing session on this server is reused when its info
			// fields match the requested parameters; otherwise the code falls through to open a
			// new one.
			if(findSession)
			{
				using(var client = new HttpClient())
				{
					var responseMessage = client.GetAsync(this.MwasUrl + "/FindSession.mwas?skey=" + this.SecurityKey + "&person=" + mwasSessionConnectionParameters.Person + ";" + mwasSessionConnectionParameters.Profile + ";" + mwasSessionConnectionParameters.AccessMode + "&env=" + mwasSessionConnectionParameters.Environment).Result;
					responseMessage.EnsureSuccessStatusCode();

					var response = responseMessage.Content.ReadAsStringAsync().Result;
					var infosIndex = response.IndexOf("##INFOS##", StringComparison.Ordinal);
					if(infosIndex > 0)
					{
						// Adding 9 skips the nine characters of ##INFOS##. The remaining
						// '#'-separated fields are read by position: 0 environment, 1 database, 2
						// and 3 data and GUI languages, 8 profile, 10 session mode and 11 access
						// mode, with the last field being the token.
						var infos = response.Substring(infosIndex + 9).Split('#');
						// The stricter match also checks languages, session mode and access mode,
						// but only when useJalririoApiMwas is set.
						if(useJalririoApiMwas &&
						   mwasSessionConnectionParameters.Environment == infos[0] &&
						   mwasSessionConnectionParameters.Database == infos[1] &&
						   mwasSessionConnectionParameters.Profile == infos[8] &&
						   mwasSessionConnectionParameters.DataLanguage == infos[2] &&
						   mwasSessionConnectionParameters.GuiLanguage == infos[3] &&
						   mwasSessionConnectionParameters.SessionMode == infos[10] &&
						   mwasSessionConnectionParameters.AccessMode == infos[11])
						{
							this.JalririoSessionToken = infos.Last();
							return true;
						}

						// Looser match on environment, database and profile only; it also applies
						// when useJalririoApiMwas is set and the stricter match failed. At least
						// nine fields must follow the marker, or infos[8] throws.
						if (mwasSessionConnectionParameters.Environment == infos[0] && mwasSessionConnectionParameters.Database == infos[1] && mwasSessionConnectionParameters.Profile == infos[8])
						{
							this.JalririoSessionToken = infos.Last();
							return true;
						}
					}
				}
			}

			// Cleared first so that a token from an earlier session cannot survive a failed open.
			this.JalririoSessionToken = string.Empty;
			// One second between attempts unless the caller gives a delay.
			durationBeforeRetry = durationBeforeRetry ?? TimeSpan.FromSeconds(1);
			// Runs at least once; each failed attempt sleeps and lowers nbRetry, and the loop
			// stops once nbRetry is negative. With the default 5 that is up to six posts, with
			// nbRetry at 5 down to 0, and six one-second waits before false is returned. A caller
			// passing a negative nbRetry gets exactly one attempt.
			do
			{
				string response;
				using(var client = new HttpClient())
				{
					// All session parameters go URL-encoded in the query string, while the
					// authentication token is the whole request body.
					var responseMessage = client.PostAsync(this.MwasUrl
															+ "/SessionToken.mwas?skey=" + this.SecurityKey
															+ "&&env=" + WebUtility.UrlEncode(mwasSessionConnectionParameters.Environment)
															+ "&db=" + WebUtility.UrlEncode(mwasSessionConnectionParameters.Database)
															+ "&app=" + WebUtility.UrlEncode(mwasSessionConnectionParameters.Application)
															+ "&desk=" + WebUtility.UrlEncode(mwasSessionConnectionParameters.Desktop)
															+ "&person=" + WebUtility.UrlEncode(mwasSessionConnectionParameters.Person)
															+ "&login=" + WebUtility.UrlEncode(mwasSessionConnectionParameters.Login)
															+ "&profil=" + WebUtility.UrlEncode(mwasSessionConnectionParameters.Profile)
															+ "&lngdata=" + WebUtility.UrlEncode(mwasSessionConnectionParameters.DataLanguage)
															+ "&lngitf=" + WebUtility.UrlEncode(mwasSessionConnectionParameters.GuiLanguage)
															+ "&smode=" + WebUtility.UrlEncode(mwasSessionConnectionParameters.SessionMode)
															+ "&amode=" + WebUtility.UrlEncode(mwasSessionConnectionParameters.AccessMode)
															+ "&baselines=" + WebUtility.UrlEncode(mwasSessionConnectionParameters.Baselines)
															+ "&workspace=" + WebUtility.UrlEncode(mwasSessionConnectionParameters.Workspace),
						new StringContent(mwasSessionConnectionParameters.AuthenticationToken, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
					responseMessage.EnsureSuccessStatusCode();
					response = responseMessage.Content.ReadAsStringAsync().Result;
				}

				// A not-ready reply pushes the full configuration to the server before waiting, so
				// the next attempt reaches a configured server; this path also counts against
				// nbRetry.
				if (response.Contains("<description>MWAS not ready</description>"))
				{
					this.InitJalririoMwas(mwasSettings);
					System.Threading.Thread.Sleep(durationBeforeRetry.Value);
					nbRetry--;
				}
				else
				{
					string token = string.Empty;
					// 9 is the length of ##TOKEN##, so token is everything after the marker;
					// without the marker, token stays empty and the attempt counts as failed.
					var tokenIndex = response.IndexOf("##TOKEN##", StringComparison.Ordinal);
					if(tokenIndex > 0)
					{
						token = response.Substring(tokenIndex + 9);
					}

					// Inside the loop nbRetry is negative only on the first pass, and only when
					// the caller passed a negative value; then the empty token is stored and the
					// loop ends.
					if(string.IsNullOrEmpty(token) && nbRetry >= 0)
					{
						System.Threading.Thread.Sleep(durationBeforeRetry.Value);
						nbRetry--;
					}
					else
					{
						// On success, store the token and end the loop by setting nbRetry to -1.
						this.JalririoSessionToken = token;
						nbRetry = -1;
					}
				}
	        }
			while(nbRetry >= 0);

			// The token is empty unless one was obtained by the attempts above.
			if(string.IsNullOrEmpty(this.JalririoSessionToken))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Runs one macro synchronously in the current session and returns the raw response body. A
		/// null context becomes a default GenerationContext, and a missing timeout becomes 3600
		/// seconds, one hour.
		/// </summary>
		public string CallMacro(string macroId, string data = "", GenerationContext generationContext = null, TimeSpan? timeout = default(TimeSpan?))
		{
			if(generationContext == null)
			{
				generationContext = new GenerationContext();
			}

			if(!timeout.HasValue)
			{
				timeout = TimeSpan.FromSeconds(3600);
			}

			// Created outside the using so the timeout can be set in the initializer; the using
			// below still disposes it.
			var client = new HttpClient
			{
				Timeout = timeout.Value,
			};

			using(client)
			{
				// Each GenerationContext property becomes the text of one element, concatenated in
				// a fixed order.
				var contextXmlString = "<GenerationContext>" +
									   "<generationMode>" + generationContext.GenerationMode + "</generationMode>" +
									   "<generatorFormat>" + generationContext.GeneratorFormat + "</generatorFormat>" +
									   "<layout>" + generationContext.Layout + "</layout>" +
									   "<binaryResultType>" + generationContext.BinaryResultType + "</binaryResultType>" +
									   "<takeuserdataFolderDefaultMode>" +
									   generationContext.TakeUserDataFolderDefaultMode + "</takeuserdataFolderDefaultMode>" +
				                       $"<pages>{generationContext.Pages}</pages>" +
									   "</GenerationContext>";
				// The body is one marker-delimited string: the session token after ##TOK##, the
				// context XML after ##CTX##, the generator selection naming macroId after
				// ##DATA##, and the caller's data after ##USR##.
				var responseMessage = client.PostAsync(this.MwasUrl
									   + "/CallService.mwas?skey=" + this.SecurityKey + "&",
					new StringContent("##TOK##" + this.JalririoSessionToken
					+ "##CTX##" + contextXmlString
					+ "##DATA##generationType-standard|generator-" + macroId + "##USR##" + data, Encoding.UTF8,
						"application/x-www-form-urlencoded")).Result;
				responseMessage.EnsureSuccessStatusCode();
				var responseData = responseMessage.Content.ReadAsStringAsync().Result;

				return responseData;
			}
		}

		/// <summary>
		/// Starts macroId asynchronously by sending its id and data as JSON to the fixed async
		/// macro; the ActionId of the result is what CallAsyncMacroGetResult takes. A body that
		/// fails to deserialize into AsyncMacroResult comes back with an explanatory Status, the
		/// raw body in Result, and no ActionId.
		/// </summary>
		public AsyncMacroResult CallAsyncMacroExecute(string macroId, string data = "", GenerationContext generationContext = null, TimeSpan? timeout = default(TimeSpan?))
		{
			var asyncMacroExecuteData = new AsyncMacroExecuteData(macroId, data);
			var result = this.CallMacro(AsyncMacro, JsonConvert.SerializeObject(asyncMacroExecuteData), generationContext, timeout);
			try
			{
				return JsonConvert.DeserializeObject<AsyncMacroResult>(result);
			}
			catch
			{
				return new AsyncMacroResult
				{
					Status = "Unable to deserialize AsyncMacroResult",
					Result = result,
				};
			}
		}

		/// <summary>
		/// Asks the async macro for the outcome of actionId. If the body fails to deserialize, the
		/// fallback object carries the caller's actionId alongside the raw body.
		/// </summary>
		public AsyncMacroResult CallAsyncMacroGetResult(string actionId, GenerationContext generationContext = null, TimeSpan? timeout = default(TimeSpan?))
		{
			var asyncMacroGetResultData = new AsyncMacroGetResultData(actionId);
			var result = this.CallMacro(AsyncMacro, JsonConvert.SerializeObject(asyncMacroGetResultData), generationContext, timeout);
			try
			{
				return JsonConvert.DeserializeObject<AsyncMacroResult>(result);
			}
			catch
			{
				return new AsyncMacroResult
				{
					ActionId = actionId,
					Status = "Unable to deserialize AsyncMacroResult",
					Result = result,
				};
			}
		}

		/// <summary>
		/// Posts the session token to close the session; the token property is left as it was.
		/// </summary>
		public void CloseSession()
		{
			using(var client = new HttpClient())
			{
				client.PostAsync(this.MwasUrl +
								  "/CloseSession.mwas?skey=" + this.SecurityKey,
					new StringContent(this.JalririoSessionToken, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
			}
		}

		/// <summary>
		/// Same endpoint as DiscardSession, but it closes with DispatchTransaction where
		/// DiscardSession uses AbortTransaction; both send the token as the body.
		/// </summary>
		public void CloseUpdateSession()
		{
			using(var client = new HttpClient())
			{
				client.PostAsync(this.MwasUrl +
								  "/CloseUpdateSession.mwas?skey=" + this.SecurityKey +
								  "&close=DispatchTransaction",
					new StringContent(this.JalririoSessionToken, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
			}
		}

		public void DiscardSession()
		{
			using(var client = new HttpClient())
			{
				client.PostAsync(this.MwasUrl +
								  "/CloseUpdateSession.mwas?skey=" + this.SecurityKey +
								  "&close=AbortTransaction",
					new StringContent(this.JalririoSessionToken, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
			}
		}

		/// <summary>
		/// Server-wide discard: it sends no session token, only skey with scope -1 and an empty
		/// title.
		/// </summary>
		public void DiscardMwas()
		{
			using(var client = new HttpClient())
			{
				client.GetAsync(this.MwasUrl + "/Discard.mwas?skey=" + this.SecurityKey + "&scope=-1&title=").Result
					.EnsureSuccessStatusCode();
			}
		}

		/// <summary>
		/// Asks the portal for a server node that matches environment, languages and profile, sent
		/// as one msg value of dash-separated pairs joined by '|', and returns the body unchanged.
		/// </summary>
		protected static string GetMwasNode(string sspUrl, string securityKey, string environment, string dataLanguage, string guiLanguage, string profile)
		{
			using(var client = new HttpClient())
			{
				var message = "env-" + environment + "|datalang-" + dataLanguage + "|guilang-" + guiLanguage + "|profile-" + profile;
				var httpResponseMessage = client.GetAsync(sspUrl + "/mwasnode.mgsp?skey=" + securityKey + "&msg=" + message).Result;
				httpResponseMessage.EnsureSuccessStatusCode();
				return httpResponseMessage.Content.ReadAsStringAsync().Result;
			}
		}

		/// <summary>
		/// Pushes each MwasSettings value in its own SetConfiguration.mwas post, eighteen in a
		/// fixed order. Each body is /Name=value, with the value converted by string concatenation,
		/// so a null setting is sent as an empty value. A failing post throws, and the remaining
		/// settings are not sent.
		/// </summary>
		protected void InitJalririoMwas(MwasSettings settings)
	    {
		    using (var client = new HttpClient())
		    {
			    client.PostAsync(this.MwasUrl + "/SetConfiguration.mwas?skey=" + this.SecurityKey + "&", new StringContent("/NorvedexLicense="+ settings.NorvedexLicense, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
			    client.PostAsync(this.MwasUrl + "/SetConfiguration.mwas?skey=" + this.SecurityKey + "&", new StringContent("/FrontEnd=" + settings.FrontEnd, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
			    client.PostAsync(this.MwasUrl + "/SetConfiguration.mwas?skey=" + this.SecurityKey + "&", new StringContent("/RUC=" + settings.RUC, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
			    client.PostAsync(this.MwasUrl + "/SetConfiguration.mwas?skey=" + this.SecurityKey + "&", new StringContent("/CacheFileRootPath=" + settings.CacheFileRootPath, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
			    client.PostAsync(this.MwasUrl + "/SetConfiguration.mwas?skey=" + this.SecurityKey + "&", new StringContent("/MaxNorvedexSessionCount=" + settings.MaxNorvedexSessionCount, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
			    client.PostAsync(this.MwasUrl + "/SetConfiguration.mwas?skey=" + this.SecurityKey + "&", new StringContent("/OpenSessionTimeout=" + settings.OpenSessionTimeout, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
			    client.PostAsync(this.MwasUrl + "/SetConfiguration.mwas?skey=" + this.SecurityKey + "&", new StringContent("/StatMinPanelTime=" + settings.StatMinPanelTime, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
			    client.PostAsync(this.MwasUrl + "/SetConfiguration.mwas?skey=" + this.SecurityKey + "&", new StringContent("/MultiThreadLimit=" + settings.MultiThreadLimit, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
			    client.PostAsync(this.MwasUrl + "/SetConfiguration.mwas?skey=" + this.SecurityKey + "&", new StringContent("/MinConnectionDuration=" + settings.MinConnectionDuration, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
			    client.PostAsync(this.MwasUrl + "/SetConfiguration.mwas?skey=" + this.SecurityKey + "&", new StringContent("/MaxConnectionRetry=" + settings.MaxConnectionRetry, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
			    client.PostAsync(this.MwasUrl + "/SetConfiguration.mwas?skey=" + this.SecurityKey + "&", new StringContent("/CacheSerialize=" + settings.CacheSerialize, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
			    client.PostAsync(this.MwasUrl + "/SetConfiguration.mwas?skey=" + this.SecurityKey + "&", new StringContent("/CacheFileDiscard=" + settings.CacheFileDiscard, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
			    client.PostAsync(this.MwasUrl + "/SetConfiguration.mwas?skey=" + this.SecurityKey + "&", new StringContent("/CheckState=" + settings.CheckState, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
			    client.PostAsync(this.MwasUrl + "/SetConfiguration.mwas?skey=" + this.SecurityKey + "&", new StringContent("/LazyLog=" + settings.LazyLog, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
			    client.PostAsync(this.MwasUrl + "/SetConfiguration.mwas?skey=" + this.SecurityKey + "&", new StringContent("/DisableCache=" + settings.DisableCache, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
			    client.PostAsync(this.MwasUrl + "/SetConfiguration.mwas?skey=" + this.SecurityKey + "&", new StringContent("/KA=" + settings.KA, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
			    client.PostAsync(this.MwasUrl + "/SetConfiguration.mwas?skey=" + this.SecurityKey + "&", new StringContent("/AllowAnonymousConnection=" + settings.AllowAnonymousConnection, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
			    client.PostAsync(this.MwasUrl + "/SetConfiguration.mwas?skey=" + this.SecurityKey + "&", new StringContent("/LogRequest=" + settings.LogRequest, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
			}
	    }
	}
}
