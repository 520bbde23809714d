/*
 * One server node; Utilities picks the proxy from whichever URLs are non-empty.
 */
namespace wmon.Api.Models
{
    public class Node
    {
        public string name { get; set; }
        public string mwasurl { get; set; }
        public string sspurl { get; set; }
        public string fronturl { get; set; }
    }
}
