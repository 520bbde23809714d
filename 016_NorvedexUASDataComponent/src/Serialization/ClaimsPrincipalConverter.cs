/*
 * Json.NET converter that flattens a ClaimsPrincipal into its primary identity's authentication
 * type plus the type and value of every claim it exposes. On read it rebuilds a principal with a
 * single ClaimsIdentity holding those claims, so several identities collapse into one after a
 * round trip.
 */
using System;
using System.Linq;
using System.Security.Claims;
using Newtonsoft.Json;

namespace Norvedex.UAS.DataComponent.Serialization
{
    public class ClaimsPrincipalLite
    {
        public string AuthenticationType { get; set; }
        public ClaimLite[] Claims { get; set; }
    }

    public class ClaimsPrincipalConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(ClaimsPrincipal) == objectType;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var lite = serializer.Deserialize<ClaimsPrincipalLite>(reader);
            if (lite == null)
            {
                // A JSON null gives a null principal.
                return null;
            }
            // The rebuilt identity uses "name" and "role" as its name and role claim types, so
            // Identity.Name and IsInRole read those claims rather than the framework's default
            // claim-type URIs.
            return new ClaimsPrincipal(new ClaimsIdentity(lite.Claims.Select(x => new Claim(x.Type, x.Value)), lite.AuthenticationType, "name", "role"));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null) throw new ArgumentNullException("value");
            var principal = (ClaimsPrincipal)value;
            var lite = new ClaimsPrincipalLite { AuthenticationType = principal.Identity?.AuthenticationType, Claims = principal.Claims.Select(x => new ClaimLite { Type = x.Type, Value = x.Value }).ToArray() };
            serializer.Serialize(writer, lite);
        }
    }
}
