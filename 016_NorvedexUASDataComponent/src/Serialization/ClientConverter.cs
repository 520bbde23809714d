/*
 * Json.NET converter that stores a Client only by its ClientId. On read it looks the full Client
 * up again in the injected IClientStore, so the result carries the store's current settings rather
 * than the ones that were serialized.
 */
using System;
using IdentityServer3.Core.Models;
using IdentityServer3.Core.Services;
using Newtonsoft.Json;

namespace Norvedex.UAS.DataComponent.Serialization
{
    public class ClientLite
    {
        public string ClientId { get; set; }
    }

    public class ClientConverter : JsonConverter
    {
        private readonly IClientStore _clientStore;

        public ClientConverter(IClientStore clientStore)
        {
            // The store is required because every read depends on it.
            if (clientStore == null) throw new ArgumentNullException("clientStore");

            _clientStore = clientStore;
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(Client) == objectType;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var lite = serializer.Deserialize<ClientLite>(reader);
            // ReadJson must return synchronously, so the async store lookup is run through
            // AsyncHelper and blocked on until the Client is found.
            return AsyncHelper.RunSync(async () => await _clientStore.FindClientByIdAsync(lite.ClientId));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var client = (Client)value;
            // Only the id is written; every other Client setting is dropped from the JSON.
            var lite = new ClientLite { ClientId = client.ClientId };
            serializer.Serialize(writer, lite);
        }
    }
}
