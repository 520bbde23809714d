/*
 * Holds one active profile's user name and numeric process ID.
 */
namespace wmon.Api.Models
{
    public class ActiveProfile
    {
        public string norvedexUser { get; set; }
        public int processId { get; set; }
    }
}
