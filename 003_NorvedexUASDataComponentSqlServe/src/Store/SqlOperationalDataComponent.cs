/*
 * Implements the operational data interface by handing token calls to SqlTokenOperationalStore and
 * consent calls to SqlConsentOperationalStore, both built from the same connection string. The
 * stores are synchronous, so these methods run the store call on the thread pool with Task.Run and
 * await it. The stores' casing, null and expiry rules apply unchanged. Every store call opens its
 * own database connection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Norvedex.UAS.DataComponent.Entities;
using Norvedex.UAS.DataComponent.Interfaces;

namespace Norvedex.UAS.DataComponent.SqlServer.Store
{
    public class SqlOperationalDataComponent: IOperationalDataComponent
    {
        private readonly SqlTokenOperationalStore _tokenOperationalStore;
        private readonly SqlConsentOperationalStore _consentOperationalStore;

        public SqlOperationalDataComponent(string parameters)
        {
            _tokenOperationalStore = new SqlTokenOperationalStore(parameters);
            _consentOperationalStore = new SqlConsentOperationalStore(parameters);
        }

        public async Task<Token> GetTokenAsync(string key, TokenType tokenType)
        {
           return await Task.Run(()=> _tokenOperationalStore.Get(key));
        }

        public async Task RemoveTokenAsync(string key)
        {
            await Task.Run(()=> _tokenOperationalStore.Remove(key));
        }

        public async Task<IEnumerable<Token>> GetAllTokenBySubject(string subject)
        {
            return await Task.Run(() => _tokenOperationalStore.GetAll(subject));
        }

        public async Task RemoveTokenRange(IEnumerable<Token> tokens)
        {
            // All removals start at once and run concurrently, each on its own connection. The
            // returned task finishes when every delete has completed and faults if any of them
            // fails.
            await Task.WhenAll(tokens.Select(token => RemoveTokenAsync(token.Key)));
        }

        public async Task AddToken(Token token)
        {
            // Add and update share one upsert, so adding a token whose key already exists
            // overwrites it, and a token already past its expiry is not stored.
            await Task.Run(()=> _tokenOperationalStore.InsertOrUpdate(token));
        }

        public async Task UpdateToken(Token token)
        {
            await Task.Run(()=> _tokenOperationalStore.InsertOrUpdate(token));
        }

        public async Task ClearTokensOlder(System.DateTimeOffset utcNow)
        {
           await Task.FromResult(0);
        }

        public async Task<Consent> FindConsent(string subject, string client)
        {
            // This method takes subject first but the store takes client first, so the arguments
            // are reversed here; passing them in the same order would search the wrong columns.
            return await Task.Run(()=> _consentOperationalStore.Get(client, subject));
        }

        public async Task AddConsents(Consent item)
        {
            // Add and update both use the store's upsert, so adding an existing client and subject
            // pair replaces its scopes.
            await Task.Run(()=> _consentOperationalStore.InsertOrUpdate(item));
        }

        public async Task RemoveConsents(Consent item)
        {
            await Task.Run(()=> _consentOperationalStore.Remove(item));
        }

        public async Task UpdateConsent(Consent item)
        {
            await Task.Run(()=> _consentOperationalStore.InsertOrUpdate(item));
        }

        public async Task<IEnumerable<Consent>> FindAllConsentBySubject(string subject)
        {
            return await Task.Run(()=> _consentOperationalStore.GetAll(subject));
        }
    }
}
