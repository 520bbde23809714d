/*
 * Request context in which data-annotation validation requires the environment, repository and
 * profile ids, while both language ids are optional.
 */
using System.ComponentModel.DataAnnotations;

namespace Norvedex.Bridge.Models
{
	public class JalririoContext
	{
		[Required]
		public string EnvironmentId { get; set; }
		[Required]
		public string RepositoryId { get; set; }
		[Required]
		public string ProfileId { get; set; }
		public string DataLanguageId { get; set; }
		public string GuiLanguageId { get; set; }
	}
}
