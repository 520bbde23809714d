/*
 * Holds an authentication section's settings, which Json.NET reads by plain property names because
 * no attribute renames them.
 */
using Newtonsoft.Json;

namespace Norvedex.WebServiceFactory.Models
{
    public class AuthenticationInformationElement
    {
        public string AuthenticationServerUrl {get;set;}
        public string AllowedAnonymousUrl { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string Scope { get; set; }
    }
}
