/*
 * A cache entry of key, value, optional absolute expiry and optional culture, readable by both
 * data-contract and Json.NET serializers. Each value-taking constructor ends in the four-argument
 * one, so a relative lifetime, or none, becomes the stored ExpirationDate.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Norvedex.WebServiceFactory.Models
{
    [DataContract]
    [JsonObject]
    public class CacheItemElement
    {
        /// <summary>
        /// Pairs an entry with the kind of change made to it: Inserted, Updated or Deleted.
        /// </summary>
        public class CacheItemElementTracking : CacheItemElement
        {
            public ListChangedType ChangedType { get; set; }
        }

        public CacheItemElement(){}
        /// <summary>
        /// The null literal cannot bind to TimeSpan, so this calls the DateTimeOffset? overload and
        /// the entry gets no expiration date.
        /// </summary>
        public CacheItemElement(string key, string value) : this(key, value, null) 
        {
        }
        
        /// <summary>
        /// Expiry is fixed when the entry is built: a ten-minute lifeTime gives now plus ten
        /// minutes, with the local UTC offset.
        /// </summary>
        public CacheItemElement(string key, string value, TimeSpan lifeTime) : this(key, value, DateTimeOffset.Now.Add(lifeTime))
        {
        }

        public CacheItemElement(string key, string value, DateTimeOffset? offset, string culture = null)
        {
            Key = key;
            Value = value;
            ExpirationDate = offset;
            Culture = culture;
        }
        
        [DataMember]
        [JsonProperty]
        public string Key { get; set; }

        [DataMember]
        [JsonProperty]
        public string Value { get; set; }

        [DataMember]
        [JsonProperty]
        public DateTimeOffset? ExpirationDate { get; set; }
        [DataMember]
        [JsonProperty]
        public string Culture { get; set; }
    }
}
