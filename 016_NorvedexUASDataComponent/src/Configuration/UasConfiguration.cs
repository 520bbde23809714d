using Newtonsoft.Json;

namespace Norvedex.UAS.DataComponent.Configuration
{
    /// <summary>The sign-in server's view of config.json: its "Authentication" section.</summary>
    public class UasConfiguration
    {
        [JsonProperty("Authentication")]
        public AuthenticationElement AuthenticationElement { get; set; }
    }
}
