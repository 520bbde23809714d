/*
 * Attribute marking a class, at most once, with a route and a comma-separated list of authorized
 * profiles, both validated and normalized in the constructor.
 */
using System;
using System.Linq;

namespace Jalririo.ApplicationServer.WebServices
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class JalririoWebServiceAttribute : Attribute
    {
        public JalririoWebServiceAttribute(string route, string authorizedProfiles = "*") 
        {
            if (string.IsNullOrEmpty(route)) throw new ArgumentNullException(nameof(route) + " is required");

            // Lowercased so that routes differ only by letters, not by case, with leading and
            // trailing slashes removed.
            route = route.ToLowerInvariant().Trim('/');

            // Route is stored without its "api/" prefix.
            if (route.StartsWith("api/")) route = route.Substring(4);
            // Only a route made solely of slashes reaches here empty; for example "/API/Orders/"
            // becomes "api/orders" and then "orders", while "/api/" stays "api".
            if (string.IsNullOrEmpty(route)) throw new ArgumentNullException(nameof(route) + " is require and does not start with /api/ or api/.");
            Route = route;

            if (authorizedProfiles != null)
            {
                // Empty entries are dropped and each is trimmed, so " admin, ,user " becomes
                // "admin,user"; null passes through unchanged.
                authorizedProfiles = string.Join(",",
                    authorizedProfiles
                        .Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(s => s.Trim())
                        );
            }

            AuthorizedProfiles = authorizedProfiles;
        }

        public string Route { get; private set; }
        public string AuthorizedProfiles { get; private set; }

    }

}
