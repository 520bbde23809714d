/*
 * Answers a GET by asking a remote service to check the certificate, then maps the text reply to a
 * CertificateModel whose Value is OK or NOK and whose Message is empty or a warning.
 */
using System;
using System.Web.Http;

using norvedex.tools.common;
using WebConsoles.Models;

namespace WebConsoles.Controllers
{
    public class CertificateController : ApiController
    {
        private CertificateModel certificate;

        // GET: api/Certificate
        public CertificateModel GetCertificate()
        {

            string sBuf = "";

            // Message starts empty, so the "will expire" branch and an exact valid reply return an
            // empty string rather than null.
            certificate = new CertificateModel() { Message = "" };
            try
            {
 
                sBuf = NorvedexSiteProvider.CallService("service", "cmd=CheckUASCertificate", "");
                // Test order matters: a reply containing "expired" is NOK even if it also holds
                // later phrases; "will expire" lacks "expired" and falls through.
                if (sBuf.IndexOf("expired") != -1)
                {
                    certificate.Value = "NOK";
                    certificate.Message = "The UAS certificate has expired. " +
                        "Users are not able to log in to Jalririo anymore. " +
                        "Please contact the administrator in order to renew the certificate.";
                }
                else if (sBuf.IndexOf("Please contact") != -1)
                {
                    certificate.Value = "OK";
                    certificate.Message = sBuf;
                }
                else if (sBuf.IndexOf("will expire") != -1)
                {
                    certificate.Value = "OK";
                }
                else
                { 
                    certificate.Value = "OK";
                    // Any other reply, such as "expires in 5 days", becomes the prefix of the
                    // warning.
                    if (!sBuf.Equals("valid certificate"))
                    {
                        certificate.Message =
                          sBuf + ". Users will not be able to log in soon. " +
                            "Please contact the administrator to renew the certificate.";
                    }
                }

            }
            catch (Exception ex)
            {
                // A failed service call yields NOK with the exception text rather than failing the
                // request.
                certificate.Value = "NOK";
                certificate.Message = "Exception from callService: " + ex.Message;
            }

            return certificate;
        }

    }
}
