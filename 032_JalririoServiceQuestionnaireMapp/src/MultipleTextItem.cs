/*
 * Maps one input of a multiple-text question to and from Survey.JS JSON. The title stays a raw
 * token, and the input type is written as its enum name.
 */
namespace Jalririo.Service.Questionnaire.Mapping
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Collections.Generic;

    /// <summary>
    /// MultipleText is a mutli combined input. This class represent a single input
    /// </summary>
    public class MultipleTextItem
    {       
        [JsonProperty("title")]
        public JToken Title { get; set; }

        [JsonProperty("idAbs")]
        public string IdAbs { get; set; }

        [JsonProperty("inputType"), JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public InputType? InputType { get; set; }

        [JsonProperty("isRequired")]
        public bool? IsRequired { get; set; }

        /// <summary>
        /// Unmapped JSON properties are kept here, so they survive a read and write unchanged.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> AdditionalData { get; set; }
    }
}
