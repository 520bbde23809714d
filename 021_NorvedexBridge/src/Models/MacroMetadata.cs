/*
 * Describes a macro call, and CallMacro reads Id, EnvironmentId, RepositoryId and both language
 * fields from it.
 */
namespace Norvedex.Bridge.Models
{
	public class MacroMetadata
	{
		/// <summary>
		/// These four defaults hold unless they are overwritten: a fixed generator Id, method
		/// ExecuteMacro, access mode RO and session mode MS.
		/// </summary>
		public string Id { get; set; } = "E43FECDC57E37A15";
		public string Method { get; set; } = "ExecuteMacro";
		public string AccessMode { get; set; } = "RO";
		public string SessionMode { get; set; } = "MS";
		public string AuthenticationToken { get; set; }
		public string JalririoSessionToken { get; set; }
		public string EnvironmentId { get; set; }
		public string RepositoryId { get; set; }
		public string ProfileId { get; set; }
		public string DataLanguage { get; set; }
		public string GuiLanguage { get; set; }
		public string Assembly { get; set; }
		public string Type { get; set; }
		public string Parameter { get; set; }
		public bool UseGenericMacro { get; set; }
	}
}
