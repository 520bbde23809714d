// Stand-in for StackExchange.Redis.Extensions 1.x (Core): the cache-client contract the project
// calls. Only the members its callers use are here.
using System;
using System.Collections.Generic;

namespace StackExchange.Redis.Extensions.Core
{
    public interface ICacheClient : IDisposable
    {
        bool Exists(string key);

        bool Remove(string key);

        void RemoveAll(IEnumerable<string> keys);

        T Get<T>(string key);

        IDictionary<string, T> GetAll<T>(IEnumerable<string> keys);

        bool Add<T>(string key, T value);

        bool Add<T>(string key, T value, TimeSpan expiresIn);

        IEnumerable<string> SearchKeys(string pattern);

        bool SetAdd(string memberName, string key);

        string[] SetMember(string memberName);

        bool SetRemove(string memberName, string key);

        bool HashSet<T>(string hashKey, string key, T value);

        T HashGet<T>(string hashKey, string key);

        Dictionary<string, T> HashGet<T>(string hashKey, IEnumerable<string> keys);

        Dictionary<string, T> HashGetAll<T>(string hashKey);

        bool HashDelete(string hashKey, string key);
    }
}
