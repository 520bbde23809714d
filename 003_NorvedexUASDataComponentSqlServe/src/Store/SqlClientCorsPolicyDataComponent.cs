/*
 * Keeps CORS origins for clients in the SQL Server CORS table through Dapper, one row per origin.
 * InsertOrUpdate looks up each origin with Get, which opens its own connection. It then inserts a
 * new row or moves an existing origin to the item's client id. An origin is therefore tied to at
 * most one client.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Dapper;
using Norvedex.UAS.DataComponent.Entities;
using Norvedex.UAS.DataComponent.Interfaces;
using Newtonsoft.Json;

namespace Norvedex.UAS.DataComponent.SqlServer.Store
{
    public class SqlClientCorsPolicyDataComponent : ICorsPolicyDataComponent
    {
        private readonly string _parameters;

        public SqlClientCorsPolicyDataComponent(string parameters)
        {
            _parameters = parameters;
        }

        public void InsertOrUpdate(IEnumerable<ClientCorsOrigin> items)
        {
            using (var connection = new SqlConnection(_parameters))
            {
                foreach (var item in items)
                {
                    // Items missing an origin or a client id are skipped without error.
                    if (item.Origin != null && item.ClientId != null)
                    {
                        // When the origin already exists, only its ClientId is rewritten. For
                        // example, saving origin X for client B replaces an earlier X for client
                        // A.
                        connection.Execute(Get(item.Origin) == null
                                ? "INSERT INTO [dbo].[CORS]([ClientId],[Origin]) VALUES(@ClientId, @Origin)"
                                : "UPDATE [dbo].[CORS] SET ClientId = @ClientId WHERE Origin = @Origin",
                            new { item.ClientId, item.Origin });
                    }
                }
            }
        }

        public ClientCorsOrigin Get(string origin)
        {
            // A null origin returns null without touching the database.
            if (origin == null) return null;

            using (var connection = new SqlConnection(_parameters))
            {
                // Returns null when no row matches, or the first row if several do.
                return connection.QueryFirstOrDefault<ClientCorsOrigin>("SELECT ClientId,Origin FROM CORS WHERE Origin = @Origin", new
                {
                    Origin = origin
                });
            }
        }
    }
}
