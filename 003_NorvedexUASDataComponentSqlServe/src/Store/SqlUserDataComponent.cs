/*
 * Stores users in [dbo].[User], keyed by UserName, with the whole User object serialized as JSON
 * in Properties using claim-aware converters. Authentication is passed straight to the injected
 * bridge and never reads this table. Insert and InsertOrUpdate share one upsert path that reads
 * each user through Get before choosing INSERT or UPDATE.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Dapper;
using Norvedex.Bridge.Authentication;
using Norvedex.UAS.DataComponent.Entities;
using Norvedex.UAS.DataComponent.Interfaces;
using Norvedex.UAS.DataComponent.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Norvedex.UAS.DataComponent.SqlServer.Store
{
    public class SqlUserDataComponent : IUserDataComponent
    {

        private readonly IAuthenticationBridge _authenticationBridge;

        private readonly string _parameters;
        /// <summary>
        /// The same settings serve reads and writes, so claims and principals written by the custom
        /// converters can be read back by them.
        /// </summary>
        private readonly JsonSerializerSettings _serializer;
        public SqlUserDataComponent(IAuthenticationBridge authenticationBridge,  string parameters)
        {
            _authenticationBridge = authenticationBridge;
         
            _parameters = parameters;
            _serializer = new JsonSerializerSettings();
            _serializer.Converters.Add(new ClaimConverter());
            _serializer.Converters.Add(new ClaimsPrincipalConverter());
        }

        public Task<AuthenticationResult> Authenticate(string environmentId, string username, string password)
        {
            // The bridge call runs synchronously, and its result is wrapped in an
            // already-completed task.
            return Task.FromResult(_authenticationBridge.Authenticate(environmentId, username, password));
        }

        public User Get(string username)
        {
            using (var connection = new SqlConnection(_parameters))
            {
                var user = connection.QueryFirstOrDefault("SELECT Properties FROM [dbo].[User] WHERE UserName = @username", new { Username = username });
                // Null when no row matches or the Properties column is null; otherwise the JSON is
                // rebuilt with the claim converters.
                return user == null || user.Properties == null ? null : JsonConvert.DeserializeObject<User>(user.Properties, _serializer);
            }
        }


        public void Insert(User user)
        {
            // Goes through the upsert path, so inserting a username that already exists updates
            // its row.
            InsertOrUpdate(new[] {user});
        }
        public void InsertOrUpdate(IEnumerable<User> items)
        {
            using (var connection = new SqlConnection(_parameters))
            {
              
                foreach (var user in items)
                {
                    // Get opens a second connection for each user; a null result selects INSERT,
                    // otherwise the existing row's Properties is replaced.
                    var storedUser = Get(user.Username);
                    var commandText = storedUser == null ? "INSERT INTO [dbo].[User](UserName,Properties) VALUES (@username,@Properties)" : "UPDATE [dbo].[User] SET Properties = @Properties WHERE UserName = @username";
                    connection.Execute(commandText, new { Username = user.Username, Properties = JsonConvert.SerializeObject(user, _serializer) });
                }
            }
        }


    }
}
