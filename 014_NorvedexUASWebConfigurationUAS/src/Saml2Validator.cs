/*
 * Checks a SAML2 provider configuration against the metadata it points to. Process runs the checks
 * in a fixed order and stops at the first failure, putting a message in the out parameter and
 * returning false. First the metadata location must pass UrlValidator, download within three
 * seconds and parse as XML. Next its root entityID must equal the configured EntityId, and the
 * text must mention four claim type URIs. The signing certificate check by CertificateValidator
 * runs last and gives the final result.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;
using System.Xml.XPath;
using Norvedex.UAS.Web.Configuration.Abstractions.Models;

namespace Norvedex.UAS.Web.Configuration.UAS
{
    internal class Saml2Validator
    {
        private readonly Abstractions.Models.Saml2 _providerSaml2;

        public Saml2Validator(Abstractions.Models.Saml2 providerSaml2)
        {
            _providerSaml2 = providerSaml2;
        }

        public bool Process(out string saml2Error)
        {
            var validatorUrl = new UrlValidator(_providerSaml2.MetadataLocation);
            if (!validatorUrl.Process())
            {
                saml2Error = "cannot find metadata location " + _providerSaml2.MetadataLocation;
                return false;
            }

            // check entityId
            string html;
            XDocument xDocument;
            try
            {
                // Download and parse share one try block, so a timeout, an HTTP error and
                // malformed XML all end in the same catch, with the exception text in the message.
                html = DownloadMetadataLocation(_providerSaml2.MetadataLocation);
                if (string.IsNullOrEmpty(html))
                {
                    saml2Error = "SAML2 metadata is empty";
                    return false;
                }
                xDocument = XDocument.Parse(html);
            }

            catch (Exception ex)
            {
                saml2Error = $"cannot download metadata location {ex}";
                return false;
            }

            // The root element's entityID attribute is read without a namespace and must match
            // EntityId exactly, including case.
            var xAttribute = xDocument.Root?.Attribute("entityID");
            if (xAttribute == null)
            {
                saml2Error = "cannot find entity id in your metadata";
                return false;
            }

            if (xAttribute.Value != _providerSaml2.EntityId)
            {
                saml2Error = "Entity Id is not correct, please check your configuration or use another metadata location";
                return false;
            }

            // validate attributes in metadata
            if (!ValidateAttributes(out saml2Error, html))
            {
                // saml2Error already holds the message set by ValidateAttributes.
                return false;
            }

            // check X509 certificate
            if (xDocument.XPathSelectElements("/EntityDescriptor/RoleDescriptor/KeyDescriptor/KeyInfo/X509Data/X509Certificate") == null)
            {
                saml2Error = "cannot find X509 certificate to signing your SAML2 Response";
                return false;
            }

            var certificateValidator = new CertificateValidator(_providerSaml2.SigningCertificate);
            // Once every metadata check has passed, the certificate validator's result and message
            // become Process's own.
            return certificateValidator.Process(out saml2Error);
        }

        /// <summary>
        /// This is a plain substring search on the raw downloaded text, not an XML query, so each
        /// URI counts wherever it appears in the document. The four URIs are checked in order, and
        /// the first missing one decides the error. On success the message is empty.
        /// </summary>
        private static bool ValidateAttributes(out string saml2Error, string html)
        {
            // email
            if (!html.Contains("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress"))
            {
                saml2Error = "Metadata doesn't contain an email attribute, please check your rely party configuration";
                return false;
            }

            // user principal name
            if (!html.Contains("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/upn"))
            {
                saml2Error = "Metadata doesn't contain an user principal name, please check your rely party configuration";
                return false;
            }

            // private identifier
            if (!html.Contains("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/privatepersonalidentifier"))
            {
                saml2Error = "Metadata doesn't contain The private identifier of the user, please check your rely party configuration";
                return false;
            }

            // nameidentifier
            if (!html.Contains("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier"))
            {
                saml2Error = "Metadata doesn't contain The SAML name identifier of the user, please check your rely party configuration";
                return false;
            }

            saml2Error = "";
            return true;
        }

        private string DownloadMetadataLocation(string providerSaml2MetadataLocation)
        {
            using (var httpClient = new HttpClient())
            {
                // A server slower than three seconds raises an exception, which Process catches.
                httpClient.Timeout = new TimeSpan(0, 0, 3);
                // .Result blocks until the body arrives. A failure surfaces wrapped in an
                // AggregateException, whose text then fills the error message.
                return httpClient.GetStringAsync(new Uri(providerSaml2MetadataLocation)).Result;
            }
        }
    }
}
