/*
 * Base JSON reply; controllers set result to "success" or "error".
 */
namespace wmon.Api.Models
{
    public class DefaultApiResponse
    {
        public string result { get; set; }
        public string message { get; set; }
    }
}
