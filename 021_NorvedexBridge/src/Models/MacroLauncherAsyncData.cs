/*
 * Carries the job id, job step, launcher id, macro id and data for an asynchronous macro launch.
 */
namespace Norvedex.Bridge.Models
{
	public class MacroLauncherAsyncData
	{
		public string JobId { get; set; }
		public JobStep JobStep { get; set; }
		public string MacroLauncherAsyncId { get; set; }
		public string MacroId { get; set; }
		public string Data { get; set; }
	}
}
