/*
 * Holds the Microsoft sign-in settings that MicrosoftProvider reads from JSON: an on/off switch,
 * client credentials, callback path, caption and scopes.
 */
namespace Norvedex.UAS.IdentityProvider.Microsoft
{
    internal class MicrosoftConfig
    {
        public bool Enabled { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string CallBackPath { get; set; }
        public string Caption { get; set; }
        public string Scope { get; set; }
    }
}
