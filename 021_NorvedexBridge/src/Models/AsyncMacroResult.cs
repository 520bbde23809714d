/*
 * Deserialized reply of both async macro calls: action id, status and result.
 */
namespace Norvedex.Bridge.Models
{
	public class AsyncMacroResult
	{
		public string ActionId { get; set; }

		public string Status { get; set; }

		public string Result { get; set; }
	}
}
