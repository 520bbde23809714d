/*
 * JSON shape of one key/value entry in a sitecfg section array.
 */
using Newtonsoft.Json;

namespace Norvedex.Bridge.Models
{
	public class SectionValue
	{
		[JsonProperty("key")]
		public string Key { get; set; }
		[JsonProperty("value")]
		public string Value { get; set; }
	}
}
