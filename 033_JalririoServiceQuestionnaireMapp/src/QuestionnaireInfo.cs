/*
 * Carries the request body that NodesEntryPoint passes to the macro, which fills IdQuestionnaire
 * from the last URL segment when it is absent. Properties without JsonProperty bind by their C#
 * names, which Newtonsoft matches case-insensitively. IsValid and UpdateMode are not nullable, so
 * an absent key leaves false or the enum default.
 */
using System;
using Newtonsoft.Json;

namespace Jalririo.Service.Questionnaire.Mapping
{
    public class QuestionnaireInfo
    {
        public string IdQuestionnaireTemplate { get; set; }
        public string Rows { get; set; }

        [JsonProperty("IdQuestionnaire")]
        public string IdQuestionnaire { get; set; }

        [JsonProperty("Path")]
        public string Path { get; set; }

        [JsonProperty("Action")]
        public string Action { get; set; }

        [JsonProperty("BuilderData")]
        public string BuilderData { get; set; }

        [JsonProperty("InstanceData")]
        public string InstanceData { get; set; }

        [JsonProperty("GeneratedId")]
        public string GeneratedId { get; set; }

        [JsonProperty("IsValid")]
        public bool IsValid { get; set; }

        [JsonProperty("QuestionnaireHeader")]
        public string QuestionnaireHeader { get; set; }

        [JsonProperty("Nodes")]
        public string Nodes { get; set; }

        public string Message { get; set; }
        public UpdateMode UpdateMode { get; set; }
    }

}
