/*
 * Stores consent rows in a SQL Server Consent table through Dapper, keyed by a client id and
 * subject pair. Every method lowercases both key parts before it touches the database, so a lookup
 * matches however the caller cased its input. Writes choose between INSERT and UPDATE by first
 * calling Get, which opens its own connection. Each call opens a fresh connection from the stored
 * connection string.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Norvedex.UAS.DataComponent.Entities;

namespace Norvedex.UAS.DataComponent.SqlServer.Store
{
    public class SqlConsentOperationalStore
    {
        /// <summary>
        /// Connection string used for every SqlConnection this store opens.
        /// </summary>
        private readonly string _parameters;

        public SqlConsentOperationalStore(string parameters)
        {
            _parameters = parameters;
        }

        public void InsertOrUpdate(Consent item)
        {
            using var db = new SqlConnection(_parameters);
            // Lowercasing writes back into the caller's Consent object, and a null ClientId or
            // Subject throws NullReferenceException here. Example: ClientId "Web" and Subject
            // "ABC" are saved as "web" and "abc", so Get("WEB", "abc") finds the row later.
            item.ClientId = item.ClientId.ToLowerInvariant();
            item.Subject = item.Subject.ToLowerInvariant();
            // For an existing row only Scopes is replaced; the key columns stay as they are.
            var query = Get(item.ClientId, item.Subject) == null ? "INSERT INTO Consent(ClientId,Scopes,Subject) VALUES (@ClientId,@Scopes,@Subject)" : "UPDATE Consent SET Scopes = @Scopes WHERE ClientId = @ClientId AND Subject = @Subject";
            db.Execute(query, new { item.ClientId, item.Scopes, item.Subject });
        }

        public void Remove(Consent item)
        {
            // Only the consent for this client and subject is deleted.
            item.ClientId = item.ClientId.ToLowerInvariant();
            item.Subject = item.Subject.ToLowerInvariant();
            using var db = new SqlConnection(_parameters);
            db.Execute("DELETE FROM Consent WHERE ClientId = @ClientId AND Subject = @Subject", new { item.ClientId, item.Subject });
        }


        public Consent Get(string clientId, string subject)
        {
            clientId = clientId.ToLowerInvariant();
            subject = subject.ToLowerInvariant();
            using var db = new SqlConnection(_parameters);
            return db.QueryFirstOrDefault<Consent>("SELECT ClientId,Scopes,Subject FROM Consent WHERE ClientId = @ClientId AND Subject = @Subject", new { ClientId = clientId, Subject = subject});
        }

        public IEnumerable<Consent> GetAll(string subject)
        {
            // A null subject yields an empty sequence without opening a connection.
            if (subject == null) return Enumerable.Empty<Consent>();
            using var db = new SqlConnection(_parameters);
            return db.Query<Consent>("SELECT ClientId,Scopes,Subject FROM Consent WHERE Subject = @Subject", new { Subject = subject.ToLowerInvariant() });
        }
    }
}
