/*
 * Web API model validation flags any of the three Required IDs that is null or empty, while
 * Parameter is optional.
 */
using System.ComponentModel.DataAnnotations;

namespace Norvedex.WebServices.Common.Models
{
    /// <summary>
    /// Parameters for a query
    /// </summary>
    public class Query
    {
        [Required]
        public string EnvironmentId { get; set; }

        [Required]
        public string RepositoryId { get; set; }

        [Required]
        public string ProfileId { get; set; }

        public string Parameter { get; set; }
    }
}
