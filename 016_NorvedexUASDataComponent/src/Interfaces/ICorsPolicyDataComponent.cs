using System.Collections.Generic;
using Norvedex.UAS.DataComponent.Entities;

namespace Norvedex.UAS.DataComponent.Interfaces
{
    /// <summary>Where a data component keeps the allowed CORS origins, one entry per origin.</summary>
    public interface ICorsPolicyDataComponent
    {
        ClientCorsOrigin Get(string origin);

        void InsertOrUpdate(IEnumerable<ClientCorsOrigin> items);
    }
}
