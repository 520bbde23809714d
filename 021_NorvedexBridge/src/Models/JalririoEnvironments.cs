/*
 * XML shapes for an environment list. Each Environment element has Id and Name children, and the
 * Environments root holds them as repeated elements with no wrapper.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Norvedex.Bridge.Models
{
	[XmlRoot(ElementName = "Environment")]
	public class JalririoEnvironment
	{
		[XmlElement(ElementName = "Id")]
		public string Id { get; set; }
		[XmlElement(ElementName = "Name")]
		public string Name { get; set; }
	}

	[XmlRoot(ElementName = "Environments")]
	public class JalririoEnvironments
	{
		[XmlElement(ElementName = "Environment")]
		public List<JalririoEnvironment> Environments { get; set; }
	}
}
