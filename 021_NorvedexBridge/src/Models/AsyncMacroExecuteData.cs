/*
 * Payload that starts a macro asynchronously: Action is fixed to AsyncMacroAction.Execute and
 * MacroData defaults to empty.
 */
namespace Norvedex.Bridge.Models
{
	public class AsyncMacroExecuteData
	{
		public string Action { get; set; }

		public string MacroId { get; set; }

		public string MacroData { get; set; }

		public AsyncMacroExecuteData(string macroId, string data = "")
		{
			this.Action = AsyncMacroAction.Execute.ToString();
			this.MacroId = macroId;
			this.MacroData = data;
		}
	}
}
