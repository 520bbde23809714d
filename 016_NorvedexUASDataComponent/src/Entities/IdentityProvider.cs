using System.Collections.Generic;

namespace Norvedex.UAS.DataComponent.Entities
{
    /// <summary>A configured identity provider: its key (Saml2, Cas, ...) and its settings as given.</summary>
    public class IdentityProvider
    {
        public string Name { get; set; }
        public Dictionary<string, object> Parameters { get; set; }
    }
}
