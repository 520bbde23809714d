using System.Collections.Generic;
using Newtonsoft.Json;
using Norvedex.UAS.DataComponent.Entities;

namespace Norvedex.UAS.DataComponent.Configuration
{
    /// <summary>
    /// The "Authentication" section of config.json, under the names the configuration site's publisher
    /// writes (Client, Provider, Scope, ...). A section it leaves empty keeps the framework's defaults.
    /// </summary>
    public class AuthenticationElement
    {
        public string SiteName { get; set; }

        public string PublicOrigin { get; set; }

        public bool RequireSsl { get; set; }

        /// <summary>Full type name of the data component fabric; empty selects the in-memory one.</summary>
        public string DataComponentType { get; set; }

        /// <summary>What the fabric connects with (connection string, cache id).</summary>
        public string DataComponentParameters { get; set; }

        public UasCertificate SigningCertificate { get; set; }

        /// <summary>Never written by the publisher: no name, so no certificate is looked up.</summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public UasCertificate SecondarySigningCertificate { get; set; } = new UasCertificate();

        /// <summary>Written as null when there are no CORS items: then there are none.</summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public UasCors Cors { get; set; } = new UasCors();

        /// <summary>Each identity provider's settings, by the provider's key.</summary>
        [JsonProperty("Provider")]
        public Dictionary<string, Dictionary<string, object>> Providers { get; set; }

        [JsonProperty("Scope")]
        public Dictionary<string, Scope> Scopes { get; set; }

        [JsonProperty("Client")]
        public Dictionary<string, UasClient> Clients { get; set; }

        public UasLogging Logging { get; set; }

        public UasEvent Event { get; set; }

        public UasAuthentication Authentication { get; set; }

        public UasCookie Cookie { get; set; }

        public UasCsp Csp { get; set; }

        public UasDiscovery Discovery { get; set; }

        public UasInputLengthRestrictions InputLengthRestrictions { get; set; }
    }

    /// <summary>A certificate of the machine's personal store, by friendly name.</summary>
    public class UasCertificate
    {
        public string Name { get; set; }

        public string Password { get; set; }
    }

    /// <summary>Allowed origins and the client each is for, paired by key ("1", "2", ...).</summary>
    public class UasCors
    {
        public Dictionary<string, string> Url { get; set; }

        public Dictionary<string, string> Client { get; set; }
    }
}
