/*
 * Fields of an SSP call error, matching the names parseSSPCallErrorMessage formats.
 */
namespace wmon.Api.Models
{
    public class SSPCallErrorMessage
    {
        public string description { get; set; }
        public string code { get; set; }
        public string pid { get; set; }
        public string host { get; set; }
    }
}
