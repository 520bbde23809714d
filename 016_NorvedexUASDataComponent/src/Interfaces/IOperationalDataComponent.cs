/*
 * Persistence behind the grant stores and the consent store; those stores do their own type,
 * expiry and null checks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Norvedex.UAS.DataComponent.Entities;

namespace Norvedex.UAS.DataComponent.Interfaces
{
    /// <summary>Where a data component keeps the grants (codes, token handles, refresh tokens) and consents.</summary>
    public interface IOperationalDataComponent
    {
        /// <summary>
        /// The token stores still drop a result of the wrong type or past its Expiry.
        /// </summary>
        Task<Token> GetTokenAsync(string key, TokenType tokenType);

        Task RemoveTokenAsync(string key);

        /// <summary>
        /// May give null or hold null entries; the token stores filter both out.
        /// </summary>
        Task<IEnumerable<Token>> GetAllTokenBySubject(string subject);

        Task RemoveTokenRange(IEnumerable<Token> tokens);

        Task AddToken(Token token);

        Task UpdateToken(Token token);

        Task ClearTokensOlder(DateTimeOffset utcNow);

        Task<Consent> FindConsent(string subject, string client);

        Task AddConsents(Consent item);

        /// <summary>
        /// The consent store passes only Subject and ClientId here.
        /// </summary>
        Task RemoveConsents(Consent item);

        Task UpdateConsent(Consent item);

        Task<IEnumerable<Consent>> FindAllConsentBySubject(string subject);
    }
}
