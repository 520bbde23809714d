using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IdentityServer3.Core.Models;
using IdentityServer3.Core.Services;
using Norvedex.UAS.DataComponent.Interfaces;

namespace Norvedex.UAS.DataComponent.Stores
{
    /// <summary>The server's scope store over the data component's scopes; names not found are left out.</summary>
    public class ScopeStore : IScopeStore
    {
        private readonly IScopeDataComponent _scopeDataComponent;

        public ScopeStore(IScopeDataComponent scopeDataComponent)
        {
            _scopeDataComponent = scopeDataComponent;
        }

        public async Task<IEnumerable<Scope>> FindScopesAsync(IEnumerable<string> scopeNames)
        {
            return ToModels(await _scopeDataComponent.FindScopesAsync(scopeNames));
        }

        public async Task<IEnumerable<Scope>> GetScopesAsync(bool publicOnly = true)
        {
            return ToModels(await _scopeDataComponent.GetScopesAsync(publicOnly));
        }

        /// <summary>A data component may answer null, or null for a name it does not hold.</summary>
        private static IEnumerable<Scope> ToModels(IEnumerable<Entities.Scope> scopes)
        {
            return (scopes ?? Enumerable.Empty<Entities.Scope>()).Where(scope => scope != null).Select(scope => new Scope
            {
                Name = scope.Name,
                DisplayName = scope.DisplayName,
                Description = scope.Description,
                Type = scope.Type
            }).ToList();
        }
    }
}
