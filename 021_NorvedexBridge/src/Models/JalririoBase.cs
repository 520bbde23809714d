/*
 * XML shape of a Base element holding Id and Name children.
 */
using System.Xml.Serialization;

namespace Norvedex.Bridge.Models
{
	[XmlRoot(ElementName = "Base")]
	public class JalririoBase
	{
		[XmlElement(ElementName = "Id")]
		public string Id { get; set; }

		[XmlElement(ElementName = "Name")]
		public string Name { get; set; }
	}
}
