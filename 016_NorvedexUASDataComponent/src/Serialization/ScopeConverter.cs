/*
 * Json.NET converter that serializes a Scope as its Name alone. When reading, it resolves that
 * name against the injected IScopeStore, so the full Scope definition comes from the store.
 */
using System;
using System.Linq;
using IdentityServer3.Core.Models;
using IdentityServer3.Core.Services;
using Newtonsoft.Json;

namespace Norvedex.UAS.DataComponent.Serialization
{
    public class ScopeLite
    {
        public string Name { get; set; }
    }

    public class ScopeConverter : JsonConverter
    {
        private readonly IScopeStore _scopeStore;

        public ScopeConverter(IScopeStore scopeStore)
        {
            // The store is required because every read resolves through it.
            if (scopeStore == null) throw new ArgumentNullException("scopeStore");

            _scopeStore = scopeStore;
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(Scope) == objectType;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var lite = serializer.Deserialize<ScopeLite>(reader);
            // FindScopesAsync takes a list of names, so the single name is wrapped in an array and
            // the first returned scope is used. An empty result yields null.
            return AsyncHelper.RunSync(async () => await _scopeStore.FindScopesAsync(new[] { lite.Name })).FirstOrDefault();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var scope = (Scope)value;
            var lite = new ScopeLite { Name = scope.Name };
            serializer.Serialize(writer, lite);
        }
    }
}
