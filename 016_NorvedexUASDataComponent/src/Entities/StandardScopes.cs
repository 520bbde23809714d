/*
 * Supplies the fixed scope list a server offers besides its configured ones, as scope entities
 * that the scope data components can store and the scope store maps to the framework's model.
 */
using System.Collections.Generic;
using IdentityServer3.Core.Models;
using Norvedex.UAS.DataComponent.Configuration;

namespace Norvedex.UAS.DataComponent.Entities
{
    /// <summary>
    /// The scopes every server offers before its configured ones: the OpenID Connect identity scopes,
    /// roles, offline access and the "jalririo" scope that the web access client asks for.
    /// </summary>
    public static class StandardScopes
    {
        /// <summary>
        /// Builds a new list on each call, so a caller may change it freely. Seven of the eight
        /// scopes are identity scopes; offline_access alone is a resource scope. Scopes given no
        /// Description keep it null.
        /// </summary>
        public static IEnumerable<Scope> All(AuthenticationElement authenticationElement)
        {
            return new List<Scope>
            {
                new Scope { Name = "openid", DisplayName = "Your user identifier", Type = ScopeType.Identity },
                new Scope { Name = "profile", DisplayName = "User profile", Description = "Your user profile information (first name, last name, etc.)", Type = ScopeType.Identity },
                new Scope { Name = "email", DisplayName = "Your email address", Type = ScopeType.Identity },
                new Scope { Name = "phone", DisplayName = "Your phone number", Type = ScopeType.Identity },
                new Scope { Name = "address", DisplayName = "Your postal address", Type = ScopeType.Identity },
                new Scope { Name = "roles", DisplayName = "Roles", Description = "Your organizational roles", Type = ScopeType.Identity },
                new Scope { Name = "jalririo", DisplayName = "Jalririo", Description = "Your Jalririo environment and session", Type = ScopeType.Identity },
                new Scope { Name = "offline_access", DisplayName = "Offline access", Description = "Access to your applications and resources, even when you are offline", Type = ScopeType.Resource }
            };
        }
    }
}
