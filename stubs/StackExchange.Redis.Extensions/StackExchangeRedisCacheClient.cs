// Stand-in for StackExchange.Redis.Extensions 1.x (Core): StackExchangeRedisCacheClient over the
// real StackExchange.Redis. Each client opens its own connection from the connection string and
// closes it on Dispose; values are kept as strings made by the given serializer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StackExchange.Redis.Extensions.Core
{
    public class StackExchangeRedisCacheClient : ICacheClient
    {
        private readonly ConnectionMultiplexer _connectionMultiplexer;
        private readonly IDatabase _db;
        private readonly ISerializer _serializer;

        public StackExchangeRedisCacheClient(ISerializer serializer, string connectionString, int database = 0)
        {
            _serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
            _connectionMultiplexer = ConnectionMultiplexer.Connect(connectionString);
            _db = _connectionMultiplexer.GetDatabase(database);
        }

        public bool Exists(string key) => _db.KeyExists(key);

        public bool Remove(string key) => _db.KeyDelete(key);

        public void RemoveAll(IEnumerable<string> keys)
        {
            var redisKeys = keys.Select(k => (RedisKey)k).ToArray();
            if (redisKeys.Length > 0)
                _db.KeyDelete(redisKeys);
        }

        public T Get<T>(string key)
        {
            var value = _db.StringGet(key);
            return value.IsNull ? default(T) : _serializer.Deserialize<T>(value);
        }

        public IDictionary<string, T> GetAll<T>(IEnumerable<string> keys)
        {
            var keyList = keys.ToList();
            var values = _db.StringGet(keyList.Select(k => (RedisKey)k).ToArray());
            var result = new Dictionary<string, T>();
            for (var i = 0; i < keyList.Count; i++)
                result[keyList[i]] = values[i].IsNull ? default(T) : _serializer.Deserialize<T>(values[i]);
            return result;
        }

        public bool Add<T>(string key, T value) => _db.StringSet(key, _serializer.Serialize(value));

        public bool Add<T>(string key, T value, TimeSpan expiresIn) => _db.StringSet(key, _serializer.Serialize(value), expiresIn);

        public IEnumerable<string> SearchKeys(string pattern)
        {
            var keys = new HashSet<string>();
            foreach (var endPoint in _connectionMultiplexer.GetEndPoints())
                foreach (var key in _connectionMultiplexer.GetServer(endPoint).Keys(_db.Database, pattern))
                    keys.Add(key);
            return keys;
        }

        /// <summary>SADD: adds the key, as given, to the set.</summary>
        public bool SetAdd(string memberName, string key) => _db.SetAdd(memberName, key);

        /// <summary>SMEMBERS: the set's members; empty when there is no set.</summary>
        public string[] SetMember(string memberName) => _db.SetMembers(memberName).Select(x => x.ToString()).ToArray();

        /// <summary>SREM: removes the key, as given, from the set.</summary>
        public bool SetRemove(string memberName, string key) => _db.SetRemove(memberName, key);

        /// <summary>HSET: the value under the field of the hash, added or replaced.</summary>
        public bool HashSet<T>(string hashKey, string key, T value) => _db.HashSet(hashKey, key, _serializer.Serialize(value));

        /// <summary>HGET: the value under the field; default when there is none.</summary>
        public T HashGet<T>(string hashKey, string key)
        {
            var value = _db.HashGet(hashKey, key);
            return value.IsNull ? default(T) : _serializer.Deserialize<T>(value);
        }

        /// <summary>HMGET: each field with its value (default for a field that is absent).</summary>
        public Dictionary<string, T> HashGet<T>(string hashKey, IEnumerable<string> keys)
        {
            var keyList = keys.ToList();
            var values = _db.HashGet(hashKey, keyList.Select(k => (RedisValue)k).ToArray());
            var result = new Dictionary<string, T>();
            for (var i = 0; i < keyList.Count; i++)
                result[keyList[i]] = values[i].IsNull ? default(T) : _serializer.Deserialize<T>(values[i]);
            return result;
        }

        /// <summary>HGETALL: every field of the hash with its value.</summary>
        public Dictionary<string, T> HashGetAll<T>(string hashKey) =>
            _db.HashGetAll(hashKey).ToDictionary(entry => (string)entry.Name, entry => _serializer.Deserialize<T>(entry.Value));

        /// <summary>HDEL: true when the field was there.</summary>
        public bool HashDelete(string hashKey, string key) => _db.HashDelete(hashKey, key);

        public void Dispose()
        {
            _connectionMultiplexer.Dispose();
        }
    }
}
