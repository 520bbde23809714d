/*
 * Internal data holders: JalririoRequest gives settable properties behind the read-only
 * IJalririoRequest, and JalririoWebServiceArguments pairs one with a UserData string.
 */
namespace Jalririo.ApplicationServer.WebServices
{
    internal class JalririoWebServiceArguments
    {
        public string UserData;

        public JalririoRequest Request;
    }

    /// <summary>
    /// Settable counterpart of IJalririoRequest, filled in by the assembly itself.
    /// </summary>
    internal class JalririoRequest : IJalririoRequest
    {
        public string Path { get; set; }
        public System.Collections.Generic.IDictionary<string, string[]> Query { get; set; }
        public System.Collections.Generic.IDictionary<string, string[]> Headers { get; set; }
        /// <summary>
        /// Start and Limit are not range-checked; any int is kept as set.
        /// </summary>
        public int Start { get; set; }
        public int Limit { get; set; }
        public string CorrelationId { get; set; }
    }

}
