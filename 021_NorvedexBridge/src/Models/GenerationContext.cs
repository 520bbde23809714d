/*
 * XML-serializable generation settings in which each property maps to a named element. Pages
 * serializes as repeated pages elements with no wrapper element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Norvedex.Bridge.Models
{
	[System.Serializable()]
	public class GenerationContext
	{
		[XmlElement("generationMode")]
		public string GenerationMode { get; set; }

		[XmlElement("generatorFormat")]
		public string GeneratorFormat { get; set; }

		[XmlElement("layout")]
		public string Layout { get; set; }

		[XmlElement("binaryResultType")]
		public string BinaryResultType { get; set; }

		[XmlElement("takeuserdataFolderDefaultMode")]
		public string TakeUserDataFolderDefaultMode { get; set; }

		[XmlElement("pages")]
		public List<object> Pages { get; set; }
	}
}
