using System;

namespace Norvedex.UAS.DataComponent.Entities
{
    /// <summary>The scopes a subject allowed a client, as a comma-separated list.</summary>
    [Serializable]
    public class Consent
    {
        public string Subject { get; set; }
        public string ClientId { get; set; }
        public string Scopes { get; set; }
    }
}
