/*
 * Swagger operation filter that adds an OAuth2 security requirement to each operation whose action
 * carries SecureAuthenticationFilter attributes, listing the scopes those attributes declare.
 */
namespace Norvedex.WebServiceFactory.Owin
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Http.Description;

    using Swashbuckle.Swagger;

    public class AssignOAuth2SecurityRequirements : IOperationFilter
    {
        public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
        {
            var authAttributes = apiDescription.ActionDescriptor.GetCustomAttributes<SecureAuthenticationFilter>();
            if (!authAttributes.Any())
            {
                return;
            }

            // Scopes are space-separated strings, so attributes declaring "read write" and "write
            // admin" yield read, write, admin after Distinct.
            var scopes = authAttributes.SelectMany(attr => attr.Scopes.Split(' ')).Distinct().ToList();

            // The list is created only when absent, so requirements already added by other filters
            // are kept.
            if (operation.security == null)
            {
                operation.security = new List<IDictionary<string, IEnumerable<string>>>();
            }

            var oAuthRequirements = new Dictionary<string, IEnumerable<string>>
                                        {
                                            { "oauth2", scopes }
                                        };

            operation.security.Add(oAuthRequirements);
        }
    }
}
