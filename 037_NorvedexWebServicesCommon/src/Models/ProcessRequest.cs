using System.ComponentModel.DataAnnotations;

namespace Norvedex.WebServices.Common.Models
{
    /// <summary>
    /// Parameters for a long Jalririo process
    /// </summary>
    public class ProcessRequest
    {
        /// <summary>
        /// Required comes from System.ComponentModel.DataAnnotations, which Web API model validation
        /// enforces.
        /// </summary>
        [Required]
        public string EnvironmentId { get; set; }

        [Required]
        public string RepositoryId { get; set; }

        [Required]
        public string ProfileId { get; set; }

        [Required]
        public string Token { get; set; }

        /// <summary>
        /// Identifies the SignalR connection that receives job results.
        /// </summary>
        public string ConnectionId { get; set; }

        public string JalririoSessionToken { get; set; }

        public FileParameter FileParameter { get; set; }

        public string Parameter { get; set; }
    }
}
