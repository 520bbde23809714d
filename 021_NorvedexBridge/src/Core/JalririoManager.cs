/*
 * Builds service URLs that carry the secure key as skey and sends them through WebUtils.CallUrl.
 * SSP calls go to the configured site provider as service.mgsp. MWAS calls go to a node URL, which
 * comes either from configuration or from an SSP mwasnode request, as service.mwas. The config
 * readers GetSection and GetOption first check the raw SSP text for an XML Error envelope and then
 * validate the JSON. MWAS calls retry once after a SetConfiguration call when the node reports it
 * is not ready.
 */
using System;
using System.Configuration;
using System.Text;
using System.Xml;
using Norvedex.Bridge.Interfaces;
using Norvedex.Bridge.Models;
using Newtonsoft.Json;
using System.Web.Configuration;

namespace Norvedex.Bridge.Core
{
	internal class JalririoManager : IJalririoManager
	{
		/// <summary>
		/// Resolved once in the constructor and appended to every SSP and MWAS URL.
		/// </summary>
		private readonly string _secureKey;
		private readonly string _sspUrl;

		/// <summary>
		/// Empty arguments fall back to NorvedexSiteProvider and the configured key. The key is
		/// read once, here.
		/// </summary>
		internal JalririoManager(string sspUrl = "", string secureKey = "")
		{
			_sspUrl = string.IsNullOrEmpty(sspUrl) ? ConfigurationManager.AppSettings["NorvedexSiteProvider"] : sspUrl;
			// The key getter returns a JalririoResult, so .Result here is its string property and
			// not a task wait.
			_secureKey = string.IsNullOrEmpty(secureKey) ? GetJalririoSecureKey().Result : secureKey;
		}

		public string CallSsp(string service, string parameters, string content)
		{
			var urlBuilder = new StringBuilder();
			urlBuilder.Append(_sspUrl);
			urlBuilder.Append("/");
			urlBuilder.Append(service);
			// For example, sitecfg with section=X yields {ssp}/sitecfg.mgsp?skey={key}&section=X.
			// Parameters are appended as given, and empty parameters leave a trailing &.
			urlBuilder.Append(".mgsp?skey=");
			urlBuilder.Append(_secureKey);
			urlBuilder.Append("&");
			urlBuilder.Append(parameters);

			return WebUtils.CallUrl(urlBuilder.ToString(), content);
		}
		/// <summary>
		/// Calls the full overload with empty environment, profile and languages, so outside
		/// Standalone mode the mwasnode request carries empty values.
		/// </summary>
		public string CallMwas(string service, string parameters, string content)
		{
			return CallMwas(service, parameters, content, "", "", "", "");
		}

		public string CallMacro(string sessionToken, string context, string data, MacroMetadata macroMetadata, string jsonData)
		{
			// Data of at least 12 characters adds an object- segment and shorter or null data
			// omits it; for example, Id M1 and data ABCDEFGHIJKL give
			// generationType-standard|generator-M1|object-ABCDEFGHIJKL.
			var generationType = data != null && data.Length >= 12 ? $"generationType-standard|generator-{macroMetadata.Id}|object-{data}" : $"generationType-standard|generator-{macroMetadata.Id}";
			var content =
				$"##TOK##{sessionToken}##CTX##{context}##DATA##{generationType}##USR##{jsonData}";
			// RepositoryId is passed in the profileId position, so it is what mwasnode receives as
			// profile-.
			return CallMwas("CallService", "", content, macroMetadata.EnvironmentId, macroMetadata.RepositoryId,
				macroMetadata.DataLanguage, macroMetadata.GuiLanguage);
		}

		/// <summary>
		/// An error envelope returns its Error text as an error result. A reply whose typed parse
		/// gives null returns a non-error "[]". Any other reply returns the raw JSON text as the
		/// non-error Result.
		/// </summary>
		public JalririoResult GetSection(string section)
		{
			var r = CallSsp("sitecfg", "section=" + section, string.Empty);
			JalririoResult errorResult;
			if (IsError(r, out errorResult))
			{
				return errorResult;
			}

			if (IsSectionFound(r) == false)
			{
				return new JalririoResult(false, "[]");
			}

			try
			{
				JsonConvert.DeserializeObject(r);
			}
			catch
			{
				return new JalririoResult(true, $"Cannot deserialize section {section}.");
			}

			return new JalririoResult(false, r);
		}

		/// <summary>
		/// Both an explicit found:false and a parse failure become error results. A reply that
		/// parses to null counts as found and is returned raw.
		/// </summary>
		public JalririoResult GetOption(string section, string key)
		{
			var r = CallSsp("sitecfg", $"section={section}&key={key}", string.Empty);
			JalririoResult errorResult;
			if (IsError(r, out errorResult))
			{
				return errorResult;
			}

			try
			{
				if (IsOptionFound(r) == false)
				{
					return new JalririoResult(true, $"Option [{section}]{key} not found.");
				}
			}
			catch (Exception)
			{
				return new JalririoResult(true, $"Cannot deserialize option [{section}]{key}.");
			}

			return new JalririoResult(false, r);
		}

		/// <summary>
		/// Looks up secureAppSettings first and falls back to appSettings SecurityKey when that is
		/// null or empty. IsError is always false, and Result stays null if neither source holds a
		/// key.
		/// </summary>
		public JalririoResult GetJalririoSecureKey()
		{
			var result = string.Empty;
			var securePairs = WebConfigurationManager.GetSection("secureAppSettings") as System.Collections.Specialized.NameValueCollection;
			// First try to use secureAppSettings
			if (securePairs != null)
			{
				result = securePairs["SecurityKey"];
			}

			// If is empty, use from .Config, XML node appConfig
			if (string.IsNullOrEmpty(result))
			{
				result = ConfigurationManager.AppSettings["SecurityKey"];
			}

			return new JalririoResult()
			{
				IsError = false,
				Result = result
			};
		}

		/// <summary>
		/// In Standalone mode the configured provider URL is returned and the arguments are
		/// ignored. Otherwise the SSP text reply, for example for
		/// msg=env-E1|datalang-L1|guilang-G1|profile-P1, is used as the base URL.
		/// </summary>
		private string GetMwasNode(string environmentId, string profileId, string dataLanguage, string guiLanguage)
		{

			if (ConfigurationManager.AppSettings["ConfigurationMode"] == ("Standalone"))
			{
				return ConfigurationManager.AppSettings["NorvedexWebAccessProvider"];
			}

			return CallSsp("mwasnode", "msg=env-" + environmentId + "|datalang-" + dataLanguage + "|guilang-" + guiLanguage + "|profile-" + profileId, string.Empty);
		}

		/// <summary>
		/// The node is looked up on every call. If the reply contains the not-ready marker,
		/// SetConfiguration is sent with content /RUC=1 and the original request is repeated once,
		/// and that second reply is returned as is.
		/// </summary>
		public string CallMwas(string service, string parameters, string content, string environmentId,
			string profileId, string dataLanguage, string guiLanguage)
		{
			var mwasUrl = GetMwasNode(environmentId, profileId, dataLanguage, guiLanguage);

			var url = mwasUrl + "/" + service + ".mwas?skey=" + _secureKey + "&" + parameters;

			var result = WebUtils.CallUrl(url, content);
			if (result.Contains("<description>MWAS not ready</description>"))
			{
				CallMwas("SetConfiguration", "", "/RUC=1", environmentId, profileId, dataLanguage, guiLanguage);
				result = WebUtils.CallUrl(url, content);
			}

			return result;
		}

		/// <summary>
		/// Only an exact match counts: the ISO-8859-1 declaration, then CRLF, then &lt;Error&gt;.
		/// Other formatting is not seen as an error. XmlResolver is null, so no external entities
		/// are loaded.
		/// </summary>
		private static bool IsError(string sspResult, out JalririoResult errorResult)
		{
			errorResult = null;
			if (sspResult.Contains("<?xml version=\"1.0\" encoding=\"ISO-8859-1\" standalone=\"yes\"?>\r\n<Error>"))
			{
				var doc = new XmlDocument { XmlResolver = null };
				doc.LoadXml(sspResult);
				var xErr = doc.SelectSingleNode("Error");
				errorResult = new JalririoResult(true, (xErr != null) ? xErr.InnerText : null);
			}

			return (errorResult != null);
		}

		/// <summary>
		/// Only an explicit found:false returns false, and a null parse counts as found.
		/// </summary>
		private static bool IsOptionFound(string sspResult)
		{
			var result = JsonConvert.DeserializeObject<OptionValue>(sspResult);
			return result == null || result.Found;
		}

		/// <summary>
		/// Any non-null array counts as found, even an empty one.
		/// </summary>
		private static bool IsSectionFound(string sspResult)
		{
			var result = JsonConvert.DeserializeObject<SectionValue[]>(sspResult);
			return result != null;
		}
	}
}
