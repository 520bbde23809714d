/*
 * Holds the JSON contracts for the SSP diagnostic result and a Newtonsoft converter for CORS
 * lists. Step maps the lowercase name, result and message fields of each diagnostic step, and
 * SspDiagnosticResult wraps the list of steps. CorsListConverter turns a list of Cors entries into
 * two parallel index-keyed objects and back.
 */
using Norvedex.UAS.Web.Configuration.Abstractions.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace Norvedex.UAS.Web.Configuration.UAS
{
    public class Step
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("result")]
        public int Result { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }

    public class SspDiagnosticResult
    {
        public List<Step> Steps { get; set; }
    }

    /// <summary>
    /// Writes and reads the shape the authentication server reads: "Url" and "Client" objects keyed
    /// by index "1", "2" and so on.
    /// </summary>
    public class CorsListConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Entry n goes under key n in both objects, so Url and Client stay paired by index.
            // Example: [{Url "a", Client "dtpx"}, {Url "b", Client "windows"}] writes
            // {"Url":{"1":"a","2":"b"},"Client":{"1":"dtpx","2":"windows"}}.
            var corsList = (List<Cors>)value;
            var i = 1; 
            JObject urls = new JObject(), clients = new JObject();
            JObject corsObject = new JObject { ["Url"] = urls, ["Client"] = clients };
            foreach (var cors in corsList)
            {
                urls.Add(i.ToString(), cors.Url);
                clients.Add(i.ToString(), cors.Client);
                i++;
            }

            corsObject.WriteTo(writer, new JsonConverter[] { });
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var loadedObject = JObject.Load(reader);

            var corsList = new List<Cors>();
            for (int i = 1; i < 6; i++)
            {
                // An index is read only when both Url and Client carry it. If only one half is
                // present, that index is skipped.
                if (loadedObject["Url"][i.ToString()] != null && loadedObject["Client"][i.ToString()] != null)
                {
                    corsList.Add(new Cors
                    {
                        Client = loadedObject["Client"][i.ToString()].ToString(),
                        Url = loadedObject["Url"][i.ToString()].ToString(),
                    });
                }
            }

            return corsList;
        }

        public override bool CanConvert(Type objectType)
        {
            // Accepts Cors and any type derived from it.
            return typeof(Cors).IsAssignableFrom(objectType);
        }
    }
}
