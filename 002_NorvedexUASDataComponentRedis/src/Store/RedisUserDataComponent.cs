namespace Norvedex.UAS.DataComponent.Redis.Store
{
    using System.Collections.Generic;
    using System.Security.Claims;
    using System.Threading.Tasks;
    using System.Diagnostics.CodeAnalysis;
    using Newtonsoft.Json;
    using StackExchange.Redis.Extensions.Core;
    using StackExchange.Redis.Extensions.Newtonsoft;
    using DataComponent.Entities;
    using DataComponent.Interfaces;
    using DataComponent.Serialization;
    using Bridge.Authentication;

    /// <inheritdoc cref="IUserDataComponent" />
    /// /// <summary>
    /// Defines the <see cref="RedisUserDataComponent" />.
    /// </summary>
    public class RedisUserDataComponent : IUserDataComponent
    {
        #region Fields

        /// <summary>
        /// The _serializer.
        /// </summary>
        private readonly NewtonsoftSerializer _serializer;

        /// <summary>
        /// The _authenticationBridge.
        /// </summary>
        private readonly IAuthenticationBridge _authenticationBridge;

        /// <summary>
        /// The _parameters.
        /// </summary>
        private readonly string _parameters;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RedisUserDataComponent"/> class.
        /// </summary>
        /// <param name="authenticationBridge">The authenticationBridge<see cref="IAuthenticationBridge"/>.</param>
        /// <param name="parameters">The parameters<see cref="string"/>.</param>
        public RedisUserDataComponent(IAuthenticationBridge authenticationBridge, string parameters)
        {
            _authenticationBridge = authenticationBridge;

            _parameters = parameters;

            // The claim converters let users holding Claim and ClaimsPrincipal values round-trip
            // through JSON, which plain settings do not handle.
            JsonSerializerSettings serializerSettings = new JsonSerializerSettings()
                {
                    Converters = new List<JsonConverter>() { new ClaimConverter(), new ClaimsPrincipalConverter() }
                };

            _serializer = new NewtonsoftSerializer(serializerSettings);
        }

        #endregion

        #region IUserDataComponent members

        /// <inheritdoc />
        /// <summary>
        /// The Authenticate.
        /// </summary>
        /// <param name="environmentId">The environmentId<see cref="string"/>.</param>
        /// <param name="username">The username<see cref="string"/>.</param>
        /// <param name="password">The password<see cref="string"/>.</param>
        /// <returns>The <see cref="Task{Bridge.Authentication.AuthenticationResult}"/>.</returns>
        public Task<Bridge.Authentication.AuthenticationResult> Authenticate(string environmentId, string username, string password)
        {
            // The bridge call runs synchronously on the caller's thread and is only wrapped in a
            // finished task.
            return Task.FromResult(_authenticationBridge.Authenticate(environmentId, username, password));
        }

        /// <inheritdoc />
        /// <summary>
        /// The Get.
        /// </summary>
        /// <param name="username">The username<see cref="string"/>.</param>
        /// <returns>The <see cref="DataComponent.Entities.User"/>.</returns>
        public User Get(string username)
        {
            using (StackExchangeRedisCacheClient cache =
                new StackExchangeRedisCacheClient(_serializer, _parameters))
            {
                // The username is lowercased into the key, so lookups ignore letter case.
                return cache.Get<User>(BuildKey(username));
            }
        }

        /// <summary>
        /// The Insert.
        /// </summary>
        /// <param name="user">The user<see cref="User"/>.</param>
        public void Insert(User user)
        {
            InsertOrUpdate(new []{user});
        }

        /// <summary>
        /// The InsertOrUpdate.
        /// </summary>
        /// <param name="items">The items<see cref="IEnumerable{User}"/>.</param>
        public void InsertOrUpdate(IEnumerable<User> items)
        {
            using (StackExchangeRedisCacheClient cache =
                new StackExchangeRedisCacheClient(_serializer, _parameters))
            {
                foreach (User user in items)
                {
                    // Stored without expiry; a user with the same lowercased username overwrites
                    // the previous record.
                    cache.Add(BuildKey(user), user);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The BuildKey.
        /// </summary>
        /// <param name="user">The user<see cref="User"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
        private string BuildKey(User user)
        {
            return BuildKey(user.Username);
        }

        /// <summary>
        /// The BuildKey.
        /// </summary>
        /// <param name="username">The username<see cref="string"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
        private string BuildKey(string username)
        {
            // Lowercasing keeps Get and InsertOrUpdate using the same key regardless of case.
            return $@"uas:User:{username}".ToLowerInvariant();
        }

        #endregion
    }
}
