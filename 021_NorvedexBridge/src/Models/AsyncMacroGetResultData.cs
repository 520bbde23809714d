/*
 * Payload that asks for an async macro's result by ActionId, with Action fixed to GetResult.
 */
namespace Norvedex.Bridge.Models
{
	public class AsyncMacroGetResultData
	{
		public string Action { get; set; }

		public string ActionId { get; set; }

		public AsyncMacroGetResultData(string actionId)
		{
			this.Action = AsyncMacroAction.GetResult.ToString();
			this.ActionId = actionId;
		}
	}
}
