/*
 * Json.NET converter that writes a Claim as a plain object holding only its Type and Value, and
 * builds a new Claim from that shape on read. Issuer, value type and properties are not written,
 * so they are not restored.
 */
using System;
using System.Security.Claims;
using Newtonsoft.Json;

namespace Norvedex.UAS.DataComponent.Serialization
{
    public class ClaimLite
    {
        public string Type { get; set; }
        public string Value { get; set; }
    }

    public class ClaimConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Matches only the exact Claim type, not subclasses.
            return typeof(Claim) == objectType;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var liteClaim = serializer.Deserialize<ClaimLite>(reader);
            return new Claim(liteClaim.Type, liteClaim.Value);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var claim = (Claim)value;
            var liteClaim = new ClaimLite { Type = claim.Type, Value = claim.Value };
            serializer.Serialize(writer, liteClaim);
        }
    }
}
