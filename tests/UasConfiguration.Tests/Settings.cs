/*
 * Builds the editor's settings from one JSON template in which only the front URL, SSP URL and
 * security key vary. Tests edit the returned JObject, as ClusterWithSaml2 does, before converting
 * it to UasSetting.
 */
using Newtonsoft.Json.Linq;

namespace UasConfiguration.Tests
{
    /// <summary>The settings the editor posts, in 022's JSON names.</summary>
    public static class Settings
    {
        /// <summary>
        /// SAML2 starts disabled, and Jalririo is the only provider switched on. The durations are
        /// TimeSpan strings, where '1.00:00:00' is one day, which the import test expects back. The
        /// second CORS client is 'api' here.
        /// </summary>
        public static JObject Standalone(string frontUrl, string sspUrl, string securityKey) => JObject.Parse(@"{
  general: { jalririoVersion: 'V2', topology: 'Standalone',
    frontserver: { useHttps: false, frontUrl: '" + frontUrl + @"', sspUrl: '" + sspUrl + @"', securityKey: '" + securityKey + @"' },
    signingCertificate: { certificateName: '', certificatePassword: '' } },
  provider: {
    saml2: { isEnabled: false, caption: 'ADFS', metadataCacheDuration: '1.00:00:00', validDuration: '00:10:00', metadataLocation: 'https://adfs.example/metadata.xml',
             entityId: 'urn:adfs', wantAssertionSigned: true, contactPerson: { contactEmail: 'it@example.com', contactType: 'Technical' },
             organization: { Language: 'en', DisplayName: 'Example', Name: 'Example', Url: 'https://example.com' } },
    Jalririo: { isEnabled: true },
    Microsoft: { isEnabled: false, caption: 'Microsoft', clientId: 'ms-id', clientSecret: 'ms-secret' },
    SalesForce: { isEnabled: false }, Google: { isEnabled: false },
    Windows: { isEnabled: false, caption: 'Windows' } },
  cors: { corsItems: [ { url: 'http://127.0.0.1:8800', client: 'dtpx' }, { url: 'http://127.0.0.1:8801', client: 'api' }, { url: 'http://127.0.0.1:8802', client: 'windows' } ] }
}");
    }
}
