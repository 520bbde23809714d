/*
 * JSON shape of a sitecfg option reply, where found false means the option is missing.
 */
using Newtonsoft.Json;

namespace Norvedex.Bridge.Models
{
	public class OptionValue
	{
		[JsonProperty("found")]
		public bool Found { get; set; }
		[JsonProperty("value")]
		public string Value { get; set; }
	}
}
