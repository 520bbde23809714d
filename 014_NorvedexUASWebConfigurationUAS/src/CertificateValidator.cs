/*
 * Checks that the configured signing certificate can be used. It is looked up by friendly name in
 * the LocalMachine personal store, must still have a whole day of validity and must carry a
 * private key. Process stops at the first failed check and returns false with a readable error. It
 * returns true with an empty error when all checks pass or when no name is configured.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Norvedex.UAS.Web.Configuration.UAS
{
    /// <summary>
    /// Finds a signing certificate as the authentication server does: in the LocalMachine personal
    /// ("My") store by friendly name, preferring one that has not expired. No name means no
    /// certificate to check.
    /// </summary>
    internal class CertificateValidator
    {
        private readonly Abstractions.Models.SigningCertificate _signingCertificate;

        public CertificateValidator(Abstractions.Models.SigningCertificate signingCertificate)
        {
            _signingCertificate = signingCertificate;
        }

        public bool Process(out string error)
        {
            var name = _signingCertificate?.CertificateName;
            if (string.IsNullOrEmpty(name))
            {
                error = string.Empty;
                return true;
            }

            X509Certificate2 certificate = null;
            try
            {
                var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadOnly);
                try
                {
                    // Every certificate is scanned, and the loop stops at the first name match
                    // that is still valid. If all matches have expired, the last one seen is kept,
                    // so the expiry check below reports it.
                    foreach (var item in store.Certificates)
                    {
                        if (item.FriendlyName == name)
                        {
                            certificate = item;
                            // TimeSpan.Days truncates toward zero, so a certificate expiring in 23
                            // hours gives 0 and counts as expired here.
                            if ((certificate.NotAfter - DateTime.Now).Days > 0) break;
                        }
                    }
                }
                finally
                {
                    // Closing happens in finally, so a failing enumeration does not leave the
                    // store open.
                    store.Close();
                }
            }
            catch (Exception ex)
            {
                error = "cannot open the LocalMachine personal certificate store : " + ex.Message;
                return false;
            }

            if (certificate == null)
            {
                error = "certificate " + name + " not found in the LocalMachine personal certificate store";
                return false;
            }

            if ((certificate.NotAfter - DateTime.Now).Days <= 0)
            {
                error = "certificate " + name + " (" + certificate.Subject + ") expired on " + certificate.NotAfter.ToString("u");
                return false;
            }

            if (!certificate.HasPrivateKey)
            {
                error = "certificate " + name + " (" + certificate.Subject + ") has no private key to sign with";
                return false;
            }

            error = string.Empty;
            return true;
        }
    }
}
