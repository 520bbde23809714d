/*
 * Stores OAuth-style scopes in the SQL Server table [dbo].[Scope], one row per scope, with the
 * whole Scope object saved as JSON in the Properties column and its lowercased name in Name.
 * Writes look the scope up first through GetScope and then choose INSERT or UPDATE. Reads
 * deserialize Properties back into Scope objects. Each method opens its own short-lived connection
 * from the connection string given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;using System.Threading.Tasks;
using Dapper;
using Norvedex.UAS.DataComponent.Entities;
using Norvedex.UAS.DataComponent.Interfaces;
using Newtonsoft.Json;

namespace Norvedex.UAS.DataComponent.SqlServer.Store
{
    public class SqlScopeDataComponent : IScopeDataComponent
    {
        
        /// <summary>
        /// Connection string handed to every SqlConnection this class opens; it is never changed
        /// after construction.
        /// </summary>
        private readonly string _parameters;

        public SqlScopeDataComponent(string parameters)
        {
            _parameters = parameters;
        }

        public void InsertOrUpdate(Scope item)
        {
            using (var connection = new SqlConnection(_parameters))
            {
                // Lowercases the caller's object in place, so a scope named "Api.Read" is stored
                // and serialized as "api.read" and the caller sees the new name too.
                item.Name = item.Name.ToLowerInvariant();
                // Blocks on the async lookup, which uses its own connection; a null result selects
                // INSERT, anything else selects UPDATE.
                var storedItem =  GetScope(item.Name).Result;
                var commandText = storedItem == null ? "INSERT INTO [dbo].[Scope]([Name],[Properties]) VALUES(LOWER(@Name), @Properties)" : "UPDATE [dbo].[Scope] SET Properties = @Properties WHERE Name = LOWER(@Name)";
                // Properties holds the full serialized Scope, name included, so GetScope can
                // rebuild the object from that column alone.
                connection.Execute(commandText, new { Name = item.Name, Properties = JsonConvert.SerializeObject(item) });
            }
        }

        public void InsertOrUpdate(IEnumerable<Scope> items)
        {
            // Each scope is looked up and written on its own, one at a time.
            foreach (var item in items) InsertOrUpdate(item);
        }

        /// <summary>
        /// Returns true whenever the DELETE runs, even if no row matched the key; any exception,
        /// including a null key, yields false.
        /// </summary>
        public bool Remove(string key)
        {
            try
            {
                using (var connection = new SqlConnection(_parameters))
                {
                    var commandText = "DELETE FROM  [dbo].[Scope] WHERE Name = LOWER(@Key)";
                    connection.Execute(commandText, new { Key = key.ToLowerInvariant() });
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Empties the whole Scope table; returns false instead of throwing if the statement fails.
        /// </summary>
        public bool RemoveAll()
        {
            try
            { 
                using (var connection = new SqlConnection(_parameters))
                {
                    var commandText = "TRUNCATE TABLE [dbo].[Scope]";
                    connection.Execute(commandText);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

  

        #region QUERY

        public async Task<Scope> GetScope(string name)
        {
            using (var connection = new SqlConnection(_parameters))
            {

                // Both sides are lowercased, so "API.Read" finds the row stored as "api.read".
                var properties = await connection.QueryFirstOrDefaultAsync<string>("SELECT Properties FROM  [dbo].[Scope] WHERE LOWER(Name) = @Name", new { Name = name.ToLowerInvariant() });
                // A missing row yields null rather than an exception.
                return properties == null ? null : JsonConvert.DeserializeObject<Scope>(properties);

            }
        }

        public async Task<IEnumerable<Scope>> FindScopesAsync(IEnumerable<string> scopeNames)
        {
            // An empty name list returns null rather than an empty collection and never touches
            // the database.
            if(!scopeNames.Any())
				return null;
			using (var connection = new SqlConnection(_parameters))
            {
				// Materialized once so Dapper enumerates a stable list when it expands @Names into
				// one parameter per name; the names are passed as given, not lowercased.
				scopeNames = scopeNames.ToList();
				
                var query = await connection.QueryAsync("SELECT Properties FROM [dbo].[Scope] WHERE Name IN @Names", new { Names = scopeNames });

                var scopes = new List<Scope>();
                foreach (var x in query)
                    scopes.Add(JsonConvert.DeserializeObject<Scope>(x.Properties));

                return scopes;
            }
        }


        public async Task<IEnumerable<Scope>> GetScopesAsync(bool publicOnly)
        {
            using (var connection = new SqlConnection(_parameters))
            {
				// Reads every row in the table.
				var query = await connection.QueryAsync("SELECT Properties FROM [dbo].[Scope]");

                var scopes = new List<Scope>();
                foreach (var x in query)
                    scopes.Add(JsonConvert.DeserializeObject<Scope>(x.Properties));

                return scopes;
            }
        }

        #endregion QUERY
    }
}
