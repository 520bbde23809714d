/*
 * Top-level survey description whose pages are built in place: the constructor starts Pages empty,
 * and CreatePage appends a new Page and returns it for the caller to fill. Keys with no matching
 * property are kept in AdditionalData through deserialization and serialization.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Jalririo.Service.Questionnaire.Mapping;

public class Survey
{
    [JsonProperty("idAbs")]
    public string IdAbs { get; set; }

    [JsonProperty("mode")]
    public string Mode { get; set; }

    [JsonProperty("title")]
    public JToken Title { get; set; }

    [JsonProperty("description")]
    public JToken Description { get; set; }

    [JsonProperty("creationMode")]
    public string CreationMode { get; set; }

    [JsonProperty("triggerTransitionAtClose")]
    public bool? TriggerTransitionAtClose { get; set; }

    [JsonExtensionData]
    public IDictionary<string, JToken> AdditionalData { get; set; }

    [JsonProperty("pages")]
    public IList<Page> Pages { get; set; }

    public Survey()
    {
        Pages = new List<Page>();
    }

    public Page CreatePage()
    {
        Page result = new Page();
        Pages.Add(result);
        return result;
    }
}
