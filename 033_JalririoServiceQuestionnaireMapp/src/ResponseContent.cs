/*
 * Flat result record with the questionnaire fields plus IsOK, Message and ErrorType. It has no
 * JsonProperty attributes, so it serializes under the C# property names, and every property starts
 * null or false.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Jalririo.Service.Questionnaire.Mapping
{
    public class ResponseContent
    {
        public ResponseContent()
        {

        }

        public string IdQuestionnaire { get; set; }

        public string BuilderData { get; set; }

        public string InstanceData { get; set; }

        public string Nodes { get; set; }

        public bool IsOK { get; set; }

        public String Message { get; set; }

        public string GeneratedId { get; set; }

        public string QuestionnaireHeader { get; set; }

        public string ErrorType { get; set; }
    }
}
