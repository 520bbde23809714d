/*
 * Reads and writes identity provider definitions in a SQL Server IdentityProvider table, where
 * each row holds a name and its settings as one JSON text column. Reads fetch dynamic rows through
 * Dapper and turn the JSON back into a string-to-object dictionary. Writes serialize that
 * dictionary with Json.NET. Saving checks each item with Get first to pick INSERT or UPDATE, so
 * Get's lowercased lookup decides which statement runs.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Norvedex.UAS.DataComponent.Entities;
using Norvedex.UAS.DataComponent.Interfaces;
using Newtonsoft.Json;

namespace Norvedex.UAS.DataComponent.SqlServer.Store
{
    public class SqlIdentityProviderDataComponent : IIdentityProviderDataComponent
    {
        private readonly string _parameters;

        public SqlIdentityProviderDataComponent(string parameters)
        {
            _parameters = parameters;
        }

        public IdentityProvider Get(string key)
        {
            // A null key returns null instead of querying, and any other key is matched in
            // lowercase.
            if (key == null) return null;
            key = key.ToLowerInvariant();
            using var db = new SqlConnection(_parameters);
            var obj = db.QueryFirstOrDefault("SELECT Name,Parameters FROM IdentityProvider WHERE Name = @Name", new { Name = key.ToLowerInvariant() });
            if (obj == null) return null;
            // The Parameters column must hold a JSON object; nested objects and arrays in it come
            // back as Json.NET token types rather than plain CLR collections.
            var idp = new IdentityProvider
            {
                Name = obj.Name,
                Parameters = JsonConvert.DeserializeObject<Dictionary<string, object>>(obj.Parameters)
            };
            return idp;
        }

        public IEnumerable<IdentityProvider> GetAll()
        {
            using var db = new SqlConnection(_parameters);
            var objs = db.Query("SELECT Name,Parameters FROM IdentityProvider");
            // When the table has no rows this returns null, not an empty list, so callers have to
            // check for null.
            if (!objs.Any()) return null;
            List<IdentityProvider> ret = new List<IdentityProvider>();
            foreach (dynamic obj in objs)
            {
                ret.Add(new IdentityProvider
                {
                    Name = obj.Name,
                    Parameters = JsonConvert.DeserializeObject<Dictionary<string, object>>(obj.Parameters)
                });
            }

            return ret;
        }

        public void InsertOrUpdate(IEnumerable<IdentityProvider> items)
        {
            using var db = new SqlConnection(_parameters);
            // Items are checked and written one at a time with no transaction, so a failure
            // partway leaves the earlier items already saved.
            foreach (var item in items)
            {
                var query = Get(item.Name) == null ? "INSERT INTO [dbo].[IdentityProvider](Name,Parameters) VALUES(@Name,@Parameters)" : "UPDATE [dbo].[IdentityProvider] SET Parameters = @Parameters WHERE Name = @Name";
                db.Execute(query, new { item.Name, Parameters = JsonConvert.SerializeObject(item.Parameters) });
            }
        }
    }
}
