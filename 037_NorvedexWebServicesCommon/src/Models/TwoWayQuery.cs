using System.ComponentModel.DataAnnotations;

namespace Norvedex.WebServices.Common.Models
{
    /// <summary>
    /// Parameters for a query whose result is sent back to a SignalR connection
    /// </summary>
    public class TwoWayQuery : Query
    {
        /// <summary>
        /// Identifies the SignalR connection the query result is pushed to.
        /// </summary>
        [Required]
        public string ConnectionId { get; set; }
    }
}
