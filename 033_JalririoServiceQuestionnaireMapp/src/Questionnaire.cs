/*
 * Holds the questionnaire's nodes under "nodes"; the constructor starts the list empty, never
 * null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Jalririo.Service.Questionnaire.Mapping
{
    public class Questionnaire
    {
        [JsonProperty("nodes")]
        public IList<Node> Nodes { get; set; }

        public Questionnaire()
        {
            Nodes = new List<Node>();
        }
    }
}
