/*
 * Keeps clients in the Client table, each as one ClientId plus the whole Client serialized to JSON
 * in Properties. Get finds a row by lowercased id and deserializes it. InsertOrUpdate calls Get to
 * choose between INSERT and UPDATE. Remove turns any delete failure into false. FindClient runs
 * Get on a thread-pool task and returns an empty Client for a blank id.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Dapper;
using Norvedex.UAS.DataComponent.Entities;
using Norvedex.UAS.DataComponent.Interfaces;
using Newtonsoft.Json;

namespace Norvedex.UAS.DataComponent.SqlServer.Store
{
    public class SqlClientDataComponent : IClientDataComponent
    {
        private readonly string _parameters;

        public SqlClientDataComponent(string parameters)
        {
            _parameters = parameters;
        }

        public Client Get(string key)
        {
            if (key == null) return null;
            using (var connection = new SqlConnection(_parameters))
            {
                // Both sides are lowercased, so the lookup ignores case: the key "MyApp" finds a
                // row stored as "MYAPP".
                var properties = connection.QueryFirstOrDefault("SELECT Properties FROM Client WHERE LOWER(ClientId) = @ClientId",
                    new
                    {
                        ClientId = key.ToLowerInvariant()
                    });

                // The dynamic row is null when nothing matched. Otherwise only its Properties JSON
                // is turned back into a Client.
                return properties == null ? null : JsonConvert.DeserializeObject<Client>(properties.Properties);
            }
        }

        public void InsertOrUpdate(Client item)
        {
            // Wraps the single client in a one-element array so it goes through the batch path.
            InsertOrUpdate(new[] {item});
        }

        public void InsertOrUpdate(IEnumerable<Client> items)
        {
            using (var connection = new SqlConnection(_parameters))
            {
                foreach (var item in items)
                {
                    // A null ClientId makes Get return null, so such an item takes the INSERT
                    // path. The whole item, including its ClientId, is written into Properties.
                    connection.Execute(Get(item.ClientId) == null
                            ? "INSERT INTO [dbo].[Client]([ClientId],[Properties]) VALUES(@ClientId,@Properties)"
                            : "UPDATE [dbo].[Client] SET [Properties] = @Properties WHERE [ClientId] = @ClientId",
                        new
                        {
                            item.ClientId,
                            Properties = JsonConvert.SerializeObject(item)
                        });
                }
            }
        }

        public bool Remove(string key)
        {
            // A null or empty key returns false without opening a connection.
            if (string.IsNullOrEmpty(key)) return false;
            // The key is lowercased here, but the DELETE compares it to ClientId as stored.
            var clientId = key.ToLowerInvariant();

            using (var connection = new SqlConnection(_parameters))
            {
                try
                {
                    connection.Execute( "DELETE [dbo].[Client] WHERE ClientId = @ClientId", new { ClientId = clientId });
                    // Returns true even when no row matched, because the affected-row count is not
                    // checked.
                    return true;
                }
                catch (Exception)
                {
                    // Any exception from opening the connection or running the delete is reported
                    // as false.
                    return false;
                }
            }
        }

        public async Task<Client> FindClient(string clientId)
        {
            // A blank id yields a new empty Client rather than null. An unknown id still yields
            // null from Get.
            return string.IsNullOrWhiteSpace(clientId) ? new Client() : await Task.Run(() => Get(clientId?.ToLowerInvariant()));
        }
    }
}
