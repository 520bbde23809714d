/*
 * Moves session state through request headers. A JSON context header is parsed and checked.
 * Session URL and token are serialized and encrypted into one opaque string, and that string is
 * later decrypted, checked and turned back into a JalririoService by GetMwasService.
 */
namespace Norvedex.Bridge.Services
{
	using System.Web.Configuration;
	using Models;
	using Newtonsoft.Json;
	using Utils;

	public static class JalririoServiceHelper
	{
		/// <summary>
		/// Any parse failure returns false instead of throwing; the context must also carry
		/// non-empty EnvironmentId, RepositoryId and ProfileId.
		/// </summary>
		public static bool TryGetJalririoContext(string jalririoContextHeader, out JalririoContext jalririoContext)
		{
			jalririoContext = null;
			if(string.IsNullOrEmpty(jalririoContextHeader))
			{
				return false;
			}

			try
			{
				jalririoContext = JsonConvert.DeserializeObject<JalririoContext>(jalririoContextHeader);
			}
			catch
			{
				return false;
			}

			if(jalririoContext == null || string.IsNullOrEmpty(jalririoContext.EnvironmentId) || string.IsNullOrEmpty(jalririoContext.RepositoryId) || string.IsNullOrEmpty(jalririoContext.ProfileId))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Produces the value that TryGetJalririoSessionInfo reads back, so both must use the same key
		/// and IV.
		/// </summary>
		public static string EncryptJalririoSessionInfo(string mwasUrl, string jalririoToken)
		{
			// Serialized to JSON first, so the decrypted text deserializes straight back into
			// JalririoSessionInfo.
			var info = new JalririoSessionInfo(mwasUrl, jalririoToken);
			var infoJson = JsonConvert.SerializeObject(info);
			return Encryption.EncryptString(infoJson, "ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_IV_PLACEHOLDER");
		}

		public static bool TryGetJalririoSessionInfo(string jalririoSessionInfoHeader, out JalririoSessionInfo jalririoSessionInfo)
		{
			jalririoSessionInfo = null;
			if(string.IsNullOrEmpty(jalririoSessionInfoHeader))
			{
				return false;
			}

			// An empty decryption result is rejected before JSON parsing is attempted.
			var infoJson = Encryption.DecryptString(jalririoSessionInfoHeader, "ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_IV_PLACEHOLDER");
			if(string.IsNullOrEmpty(infoJson))
			{
				return false;
			}

			try
			{
				jalririoSessionInfo = JsonConvert.DeserializeObject<JalririoSessionInfo>(infoJson);
			}
			catch
			{
				return false;
			}

			// The URL and token are both needed to rebuild a JalririoService in GetMwasService.
			if(jalririoSessionInfo == null || string.IsNullOrEmpty(jalririoSessionInfo.MwasUrl) || string.IsNullOrEmpty(jalririoSessionInfo.JalririoSessionToken))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Reads SecurityKey from the secureAppSettings section and attaches the given token, so
		/// the returned service acts on an existing session without opening one.
		/// </summary>
		public static JalririoService GetMwasService(string mwasUrl, string jalririoSessionToken)
		{
			var secureConfig = (System.Collections.Specialized.NameValueCollection)WebConfigurationManager.GetSection("secureAppSettings");
			var securityKey = secureConfig["SecurityKey"];

			return new JalririoService(mwasUrl, securityKey) { JalririoSessionToken = jalririoSessionToken };
		}
	}
}
