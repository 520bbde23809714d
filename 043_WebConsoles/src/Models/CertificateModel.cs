/*
 * Certificate check result: Value OK or NOK, Message possibly empty warning text.
 */
using System.Web;
using System.Web.Script.Serialization;

namespace WebConsoles.Models
{
    public class CertificateModel
    {
        public string Value { get; set; }
        public string Message { get; set; }
    }
}
