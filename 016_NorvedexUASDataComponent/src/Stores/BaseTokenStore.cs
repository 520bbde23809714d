using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IdentityServer3.Core.Models;
using IdentityServer3.Core.Services;
using Newtonsoft.Json;
using Norvedex.UAS.DataComponent.Entities;
using Norvedex.UAS.DataComponent.Interfaces;
using Norvedex.UAS.DataComponent.Serialization;

namespace Norvedex.UAS.DataComponent.Stores
{
    /// <summary>
    /// Keeps one kind of grant in the operational data component: the grant as JSON (claims and
    /// principals as type/value pairs, clients and scopes by name, read back from their stores), under
    /// its handle, with its owner and expiry. An expired grant is not given back.
    /// </summary>
    public abstract class BaseTokenStore<T> where T : class, ITokenMetadata
    {
        protected readonly IOperationalDataComponent OperationalDataComponent;
        protected readonly TokenType TokenType;
        private readonly IClientStore _clientStore;
        private readonly IScopeStore _scopeStore;

        protected BaseTokenStore(IOperationalDataComponent operationalDataComponent, TokenType tokenType, IClientStore clientStore, IScopeStore scopeStore)
        {
            OperationalDataComponent = operationalDataComponent ?? throw new ArgumentNullException(nameof(operationalDataComponent));
            TokenType = tokenType;
            _clientStore = clientStore;
            _scopeStore = scopeStore;
        }

        private JsonSerializerSettings GetJsonSerializerSettings()
        {
            var settings = new JsonSerializerSettings();
            settings.Converters.Add(new ClaimConverter());
            settings.Converters.Add(new ClaimsPrincipalConverter());
            settings.Converters.Add(new ClientConverter(_clientStore));
            settings.Converters.Add(new ScopeConverter(_scopeStore));
            return settings;
        }

        protected string ConvertToJson(T value) => JsonConvert.SerializeObject(value, GetJsonSerializerSettings());

        protected T ConvertFromJson(string json) => JsonConvert.DeserializeObject<T>(json, GetJsonSerializerSettings());

        /// <summary>
        /// Stores the grant under the key until its lifetime (seconds from now) ends. The data components keep every
        /// grant under a subject: a client's own grant (client credentials: no user) is kept under the client's id.
        /// </summary>
        protected Task Store(string key, T value, int lifetime)
        {
            return OperationalDataComponent.AddToken(new Entities.Token
            {
                Key = key,
                ClientId = value.ClientId,
                SubjectId = value.SubjectId ?? value.ClientId,
                Expiry = DateTimeOffset.UtcNow.AddSeconds(lifetime),
                JsonCode = ConvertToJson(value),
                TokenType = TokenType
            });
        }

        public abstract Task StoreAsync(string key, T value);

        public async Task<T> GetAsync(string key)
        {
            var token = await OperationalDataComponent.GetTokenAsync(key, TokenType);
            if (token == null || token.TokenType != TokenType || token.Expiry < DateTimeOffset.UtcNow) return null;
            return ConvertFromJson(token.JsonCode);
        }

        public Task RemoveAsync(string key)
        {
            return OperationalDataComponent.RemoveTokenAsync(key);
        }

        public async Task<IEnumerable<ITokenMetadata>> GetAllAsync(string subject)
        {
            return (await TokensOf(subject)).Select(token => ConvertFromJson(token.JsonCode)).Cast<ITokenMetadata>().ToList();
        }

        public async Task RevokeAsync(string subject, string client)
        {
            var tokens = (await TokensOf(subject)).Where(token => string.Equals(token.ClientId, client, StringComparison.OrdinalIgnoreCase)).ToList();
            await OperationalDataComponent.RemoveTokenRange(tokens);
        }

        /// <summary>The subject's grants of this kind; a data component may answer null or hold nulls for expired entries.</summary>
        private async Task<IEnumerable<Entities.Token>> TokensOf(string subject)
        {
            var tokens = await OperationalDataComponent.GetAllTokenBySubject(subject);
            return (tokens ?? Enumerable.Empty<Entities.Token>()).Where(token => token != null && token.TokenType == TokenType);
        }
    }
}
