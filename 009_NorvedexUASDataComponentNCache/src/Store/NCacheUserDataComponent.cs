/*
 * Caches user records in NCache by lowercased username and passes credential checks to the
 * authentication bridge. Authentication never reads or writes the cache.
 */
using Alachisoft.NCache.Web.Caching;
using Norvedex.Bridge.Authentication;
using Norvedex.UAS.DataComponent.Entities;
using Norvedex.UAS.DataComponent.Interfaces;
using Norvedex.UAS.DataComponent.Logs;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Norvedex.UAS.DataComponent.NCache.Store
{
    public class NCacheUserDataComponent : IUserDataComponent
    {
        private readonly IAuthenticationBridge _authenticationBridge;

        private readonly Cache _cache;

        public NCacheUserDataComponent(IAuthenticationBridge authenticationBridge, string parameters)
        {
            this._cache = Alachisoft.NCache.Web.Caching.NCache.InitializeCache(parameters);
            this._authenticationBridge = authenticationBridge;
        }

        public Task<AuthenticationResult> Authenticate(string environmentId, string username, string password)
        {
            // The bridge call runs synchronously on the caller's thread, and its result is wrapped
            // in a completed task.
            return Task.FromResult(_authenticationBridge.Authenticate(environmentId, username, password));
        }

        public User Get(string username)
        {
            // Lookup ignores the case of the username because both the read key and the write key
            // are lowercased.
            return this._cache.Get(BuildKey(username)) as User;
        }

        public void Insert(User user)
        {
            // Insert goes through InsertOrUpdate, so an existing user with the same key is
            // replaced.
            InsertOrUpdate(new User[] { user });
        }

        public void InsertOrUpdate(IEnumerable<User> items)
        {
            foreach (var item in items)
            {
                 _cache.Insert(BuildKey(item), item);
            }
        }
        string BuildKey(User user)
        {
            return BuildKey(user.Username);
        }
        string BuildKey(string username)
        {
            // Username "JDoe" yields "uas:user:jdoe".
            return string.Concat("Uas:User:", username).ToLowerInvariant();
        }
    }
}
