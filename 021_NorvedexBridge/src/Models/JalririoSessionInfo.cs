/*
 * Pairs an MWAS node URL with a session token, both set through the constructor.
 */
namespace Norvedex.Bridge.Models
{
	public class JalririoSessionInfo
	{
		public string MwasUrl { get; set; }
		public string JalririoSessionToken { get; set; }

		public JalririoSessionInfo(string mwasUrl, string jalririoSessionToken)
		{
			MwasUrl = mwasUrl;
			JalririoSessionToken = jalririoSessionToken;
		}
	}
}
