/*
 * Lookup and saving of stored client entities, which the client store maps to the framework's
 * client.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Norvedex.UAS.DataComponent.Entities;

namespace Norvedex.UAS.DataComponent.Interfaces
{
    /// <summary>Where a data component keeps the clients.</summary>
    public interface IClientDataComponent
    {
        /// <summary>
        /// Null when no client has the id; the client store then answers null.
        /// </summary>
        Task<Client> FindClient(string clientId);

        void InsertOrUpdate(Client item);

        void InsertOrUpdate(IEnumerable<Client> items);
    }
}
