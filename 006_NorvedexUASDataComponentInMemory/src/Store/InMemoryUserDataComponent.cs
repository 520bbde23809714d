/*
 * Authenticates users through the injected bridge and keeps user records in a shared MemoryCache
 * keyed by the lowercased subject.
 */
using System;
using System.Runtime.Caching;
using System.Threading.Tasks;
using Norvedex.Bridge.Authentication;
using Norvedex.UAS.DataComponent.Entities;
using Norvedex.UAS.DataComponent.Interfaces;

namespace Norvedex.UAS.DataComponent.InMemory.Store
{
    public class InMemoryUserDataComponent : IUserDataComponent
    {
        private readonly IAuthenticationBridge _authenticationBridge;
        private static readonly MemoryCache Cache = new MemoryCache(Guid.NewGuid().ToString());

        public InMemoryUserDataComponent(IAuthenticationBridge authenticationBridge)
        {
            _authenticationBridge = authenticationBridge;
        }

        public Task<AuthenticationResult> Authenticate(string environmentId, string username, string password)
        {
            // The bridge call runs synchronously, and its result is wrapped in a completed task.
            // The user cache is not consulted.
            return Task.FromResult(_authenticationBridge.Authenticate(environmentId, username, password));
        }

        /// <summary>
        /// A null subject throws from ToLowerInvariant; an unknown subject gives null.
        /// </summary>
        public User? Get(string subject) => Cache.Get(subject.ToLowerInvariant()) as User;

        public void Insert(User user)
        {
            // Inserting a subject that is already present, in any case, overwrites the stored
            // user.
            Cache[user.Subject.ToLowerInvariant()] = user;
        }
    }
}
