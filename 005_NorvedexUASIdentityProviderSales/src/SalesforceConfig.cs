/*
 * Holds the Salesforce sign-in settings that the provider reads from its JSON Parameters string.
 */
namespace Norvedex.UAS.IdentityProvider.Salesforce
{
    class SalesforceConfig
    {
        public bool Enabled { get; set; }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public string CallBackPath { get; set; }

        public string Caption { get; set; }

        public string Scope { get; set; }
    }
}
