// Stand-in for StackExchange.Redis.Extensions.Newtonsoft 1.x: values are stored as UTF-8 JSON
// written by Json.NET.
using System.Text;
using Newtonsoft.Json;
using StackExchange.Redis.Extensions.Core;

namespace StackExchange.Redis.Extensions.Newtonsoft
{
    public class NewtonsoftSerializer : ISerializer
    {
        private static readonly Encoding Encoding = Encoding.UTF8;
        private readonly JsonSerializerSettings _settings;

        public NewtonsoftSerializer() : this(null)
        {
        }

        public NewtonsoftSerializer(JsonSerializerSettings settings)
        {
            _settings = settings ?? new JsonSerializerSettings();
        }

        public byte[] Serialize(object item)
        {
            return Encoding.GetBytes(JsonConvert.SerializeObject(item, _settings));
        }

        public T Deserialize<T>(byte[] serializedObject)
        {
            return JsonConvert.DeserializeObject<T>(Encoding.GetString(serializedObject), _settings);
        }
    }
}
