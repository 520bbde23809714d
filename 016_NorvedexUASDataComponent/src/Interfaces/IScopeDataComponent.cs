/*
 * Scope lookup and saving behind the scope store.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Norvedex.UAS.DataComponent.Entities;

namespace Norvedex.UAS.DataComponent.Interfaces
{
    /// <summary>Where a data component keeps the scopes.</summary>
    public interface IScopeDataComponent
    {
        /// <summary>
        /// Names not held may come back as null entries, which the scope store drops.
        /// </summary>
        Task<IEnumerable<Scope>> FindScopesAsync(IEnumerable<string> scopeNames);

        Task<IEnumerable<Scope>> GetScopesAsync(bool publicOnly);

        void InsertOrUpdate(IEnumerable<Scope> items);
    }
}
