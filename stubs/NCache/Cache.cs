// Stand-in for the Alachisoft NCache client: NCache.InitializeCache(cacheId) gives the cache of that id,
// kept in this process and shared by every caller naming the same id. As with NCache, values are stored
// serialized (they must be [Serializable]) and each read returns a copy; items can carry tags and be
// fetched by them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Alachisoft.NCache.Runtime.Caching;

namespace Alachisoft.NCache.Runtime.Caching
{
    /// <summary>A label items are stored under; tags are equal when their names are.</summary>
    [Serializable]
    public class Tag
    {
        public Tag(string tagName)
        {
            TagName = tagName ?? throw new ArgumentNullException(nameof(tagName));
        }

        public string TagName { get; }

        public override bool Equals(object obj) => obj is Tag other && other.TagName == TagName;

        public override int GetHashCode() => TagName.GetHashCode();

        public override string ToString() => TagName;
    }
}

namespace Alachisoft.NCache.Web.Caching
{
    public static class NCache
    {
        private static readonly Dictionary<string, Cache> Caches = new Dictionary<string, Cache>(StringComparer.OrdinalIgnoreCase);

        public static Cache InitializeCache(string cacheId)
        {
            if (string.IsNullOrEmpty(cacheId)) throw new ArgumentNullException(nameof(cacheId));
            lock (Caches)
            {
                if (!Caches.TryGetValue(cacheId, out var cache))
                    Caches[cacheId] = cache = new Cache();
                return cache;
            }
        }
    }

    public class Cache
    {
        private sealed class Entry
        {
            public byte[] Value;
            public Tag[] Tags;
        }

        private readonly Dictionary<string, Entry> _entries = new Dictionary<string, Entry>();

        internal Cache()
        {
        }

        /// <summary>Adds the item or replaces the one under the key, with no tags.</summary>
        public void Insert(string key, object value) => Insert(key, value, new Tag[0]);

        /// <summary>Adds the item or replaces the one under the key, with these tags.</summary>
        public void Insert(string key, object value, Tag[] tags)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            if (value == null) throw new ArgumentNullException(nameof(value));
            var entry = new Entry { Value = Serialize(value), Tags = (tags ?? new Tag[0]).ToArray() };
            lock (_entries) _entries[key] = entry;
        }

        /// <summary>A copy of the item under the key; null when there is none.</summary>
        public object Get(string key)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            Entry entry;
            lock (_entries)
                if (!_entries.TryGetValue(key, out entry)) return null;
            return Deserialize(entry.Value);
        }

        public bool Contains(string key)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (_entries) return _entries.ContainsKey(key);
        }

        /// <summary>Removes the item under the key and returns it; null when there was none.</summary>
        public object Remove(string key)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            Entry entry;
            lock (_entries)
            {
                if (!_entries.TryGetValue(key, out entry)) return null;
                _entries.Remove(key);
            }
            return Deserialize(entry.Value);
        }

        /// <summary>The items carrying the tag, by key.</summary>
        public Hashtable GetByTag(Tag tag) => Find(entry => entry.Tags.Contains(tag));

        /// <summary>The items carrying at least one of the tags, by key.</summary>
        public Hashtable GetByAnyTag(Tag[] tags) => Find(entry => entry.Tags.Any(tags.Contains));

        private Hashtable Find(Func<Entry, bool> match)
        {
            List<KeyValuePair<string, Entry>> found;
            lock (_entries) found = _entries.Where(e => match(e.Value)).ToList();
            var result = new Hashtable();
            foreach (var item in found)
                result[item.Key] = Deserialize(item.Value.Value);
            return result;
        }

        private static byte[] Serialize(object value)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, value);
                return stream.ToArray();
            }
        }

        private static object Deserialize(byte[] value)
        {
            using (var stream = new MemoryStream(value))
                return new BinaryFormatter().Deserialize(stream);
        }
    }
}
