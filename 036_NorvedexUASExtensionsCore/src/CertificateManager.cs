/*
 * Finds a certificate by friendly name in the My store of the given location, or returns null when
 * nothing matches or enumeration throws; the opened store is closed in finally on every path.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Norvedex.UAS.Extensions.Core
{
    public static class CertificateManager
    {
        public static X509Certificate2 Get(
            string certName,
            string certPassword,
            StoreLocation storeLocation = StoreLocation.LocalMachine)
        {
            if (string.IsNullOrEmpty(certName) && string.IsNullOrEmpty(certPassword))
                return null;

            X509Store store = new X509Store(StoreName.My, storeLocation);
            store.Open(OpenFlags.ReadOnly);

            try
            {
                X509Certificate2 correctCert = null;
                foreach (var item in store.Certificates)
                {
                    if (item.FriendlyName == certName)
                    {
                        correctCert = item;
                        // TimeSpan.Days truncates, so a match ends the search only with at least a
                        // full day left; otherwise later matches overwrite it and the last one is
                        // returned, expired or not.
                        if ((correctCert.NotAfter - DateTime.Now).Days > 0) break;
                    }
                }
                return correctCert;
            }
            catch
            {
                return null;
            }
            finally
            {
                store.Close();
            }
        }
    }
}
