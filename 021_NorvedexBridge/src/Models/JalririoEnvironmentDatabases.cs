/*
 * XML shape of EnvironmentDatabases: a Name attribute plus repeated Base children gathered into
 * Bases with no wrapper.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Norvedex.Bridge.Models
{
	[XmlRoot(ElementName = "EnvironmentDatabases")]
	public class JalririoEnvironmentDatabases
	{
		[XmlElement(ElementName = "Base")]
		public List<JalririoBase> Bases { get; set; }
		[XmlAttribute(AttributeName = "Name")]
		public string Name { get; set; }
	}
}
