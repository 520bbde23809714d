/*
 * Maps consents between the framework model, whose scopes are a list, and the stored entity, whose
 * scopes are one comma-joined string. On each update it decides whether to add, update or remove
 * the stored entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IdentityServer3.Core.Models;
using IdentityServer3.Core.Services;
using Norvedex.UAS.DataComponent.Interfaces;

namespace Norvedex.UAS.DataComponent.Stores
{
    /// <summary>
    /// The consents in the operational data component, their scopes kept comma-separated. A consent
    /// updated to no scopes is removed.
    /// </summary>
    public class ConsentStore : IConsentStore
    {
        private readonly IOperationalDataComponent _operationalDataComponent;

        public ConsentStore(IOperationalDataComponent operationalDataComponent)
        {
            _operationalDataComponent = operationalDataComponent;
        }

        public async Task<IEnumerable<Consent>> LoadAllAsync(string subject)
        {
            var consents = await _operationalDataComponent.FindAllConsentBySubject(subject);
            // A null answer becomes an empty list, and null entries are skipped.
            return (consents ?? Enumerable.Empty<Entities.Consent>()).Where(consent => consent != null).Select(ToModel).ToList();
        }

        public Task RevokeAsync(string subject, string client)
        {
            // The removal key is subject and client; no scopes are sent.
            return _operationalDataComponent.RemoveConsents(new Entities.Consent { Subject = subject, ClientId = client });
        }

        public async Task<Consent> LoadAsync(string subject, string client)
        {
            var consent = await _operationalDataComponent.FindConsent(subject, client);
            return consent == null ? null : ToModel(consent);
        }

        public async Task UpdateAsync(Consent consent)
        {
            // Looked up first because the data component has separate add, update and remove
            // calls, and the choice depends on whether an entry exists.
            var stored = await _operationalDataComponent.FindConsent(consent.Subject, consent.ClientId);
            // Scopes [openid, profile] become "openid,profile"; null or empty scopes become the
            // empty string.
            var item = new Entities.Consent { Subject = consent.Subject, ClientId = consent.ClientId, Scopes = string.Join(",", consent.Scopes ?? Enumerable.Empty<string>()) };
            // With no scopes, a stored consent is removed; if none is stored, nothing happens.
            if (string.IsNullOrEmpty(item.Scopes))
            {
                if (stored != null) await _operationalDataComponent.RemoveConsents(item);
            }
            else if (stored == null)
            {
                await _operationalDataComponent.AddConsents(item);
            }
            else
            {
                await _operationalDataComponent.UpdateConsent(item);
            }
        }

        private static Consent ToModel(Entities.Consent consent)
        {
            // Splitting drops empty parts, so "openid,,profile" gives two scopes and a null or
            // empty string gives none.
            return new Consent
            {
                Subject = consent.Subject,
                ClientId = consent.ClientId,
                Scopes = (consent.Scopes ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
            };
        }
    }
}
