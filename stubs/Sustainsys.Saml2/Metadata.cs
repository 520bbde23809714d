// Stand-in for the WIF types of System.IdentityModel that Sustainsys.Saml2 1.x uses and Mono lacks: the
// metadata model (entity id, contact person, organization with its localized names and addresses) and the
// identity configuration whose audience restriction the SAML2 response checks read.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;

namespace System.IdentityModel.Metadata
{
    public class EntityId
    {
        public EntityId(string id)
        {
            Id = id;
        }

        public string Id { get; set; }
    }

    public enum ContactType
    {
        Unspecified,
        Technical,
        Support,
        Administrative,
        Billing,
        Other,
    }

    public class ContactPerson
    {
        public ContactType Type { get; set; }

        public ICollection<string> EmailAddresses { get; } = new Collection<string>();
    }

    public abstract class LocalizedEntry
    {
        protected LocalizedEntry(CultureInfo language)
        {
            Language = language ?? throw new ArgumentNullException(nameof(language));
        }

        public CultureInfo Language { get; set; }
    }

    public class LocalizedName : LocalizedEntry
    {
        public LocalizedName(string name, CultureInfo language) : base(language)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    public class LocalizedUri : LocalizedEntry
    {
        public LocalizedUri(Uri uri, CultureInfo language) : base(language)
        {
            Uri = uri;
        }

        public Uri Uri { get; set; }
    }

    public class Organization
    {
        public ICollection<LocalizedName> Names { get; } = new Collection<LocalizedName>();

        public ICollection<LocalizedName> DisplayNames { get; } = new Collection<LocalizedName>();

        public ICollection<LocalizedUri> Urls { get; } = new Collection<LocalizedUri>();
    }
}

namespace System.IdentityModel.Configuration
{
    public class IdentityConfiguration
    {
        /// <summary>WIF's default: the audience is always checked, against no audience until some is allowed.</summary>
        public AudienceRestriction AudienceRestriction { get; set; } = new AudienceRestriction(AudienceUriMode.Always);
    }
}
