using System.Collections.Generic;
using Norvedex.UAS.DataComponent.Entities;

namespace Norvedex.UAS.DataComponent.Interfaces
{
    /// <summary>Where a data component keeps the configured identity providers.</summary>
    public interface IIdentityProviderDataComponent
    {
        IdentityProvider Get(string key);

        IEnumerable<IdentityProvider> GetAll();

        void InsertOrUpdate(IEnumerable<IdentityProvider> items);
    }
}
