/*
 * Keeps tokens in a SQL Server Token table via Dapper, keyed by a lowercased key. InsertOrUpdate
 * writes only tokens that have not yet expired, and it chooses INSERT or UPDATE by calling Get
 * first. Remove and the update statement compare against LOWER([Key]). The subject lookup matches
 * the lowercased SubjectId values that writes store. Every method opens a new connection from the
 * stored connection string.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Dapper;
using Norvedex.UAS.DataComponent.Entities;

namespace Norvedex.UAS.DataComponent.SqlServer.Store
{
    public class SqlTokenOperationalStore
    {
        private readonly string _parameters;

        public SqlTokenOperationalStore(string parameters)
        {
            _parameters = parameters;
        }

        public void Remove(string key)
        {
            // A null key fails at once with ArgumentNullException, before any connection is
            // opened.
            if (key == null) throw new ArgumentNullException(nameof(key));
            key = key.ToLowerInvariant();
            using var db = new SqlConnection(_parameters);
            db.Execute("DELETE FROM Token WHERE LOWER([Key]) = @key", new { key = key.ToLowerInvariant() });
        }

        public void InsertOrUpdate(Token item)
        {
            using var db = new SqlConnection(_parameters);
            // Expired tokens are skipped with no error and no write. Example: a token expiring an
            // hour from now is saved, but one that expired a minute ago leaves the table
            // unchanged, including any older row with the same key.
            if (item.Expiry.ToUniversalTime() > DateTimeOffset.UtcNow)
            {
                // These assignments change the caller's Token, and a null Key, ClientId or
                // SubjectId throws NullReferenceException.
                item.Key = item.Key.ToLowerInvariant();
                item.ClientId = item.ClientId.ToLowerInvariant();
                item.SubjectId = item.SubjectId.ToLowerInvariant();
                var query = Get(item.Key) == null
                    ? "INSERT INTO Token([Key],ClientId,Expiry,JsonCode,SubjectId,TokenType) VALUES (LOWER(@Key),@ClientId,@Expiry,@JsonCode,@SubjectId,@TokenType)"
                    : "UPDATE Token SET ClientId = @ClientId,Expiry = @Expiry,JsonCode = @JsonCode,SubjectId = @SubjectId,TokenType = @TokenType WHERE LOWER([Key]) = @Key";
                db.Execute(query, new
                {
                    item.Key,
                    item.ClientId,
                    item.Expiry,
                    item.JsonCode,
                    item.SubjectId,
                    item.TokenType
                });
            }
        }

        public Token Get(string key)
        {
            // A null key throws NullReferenceException here.
            key = key.ToLowerInvariant();
            using var db = new SqlConnection(_parameters);
            return db.QueryFirstOrDefault<Token>("SELECT * FROM Token WHERE [Key] = @Key", new { Key = key });
        }

        public IEnumerable<Token> GetAll(string subject)
        {
            using var db = new SqlConnection(_parameters);
            // A null subject is not caught early; it is sent to the query as a null parameter.
            return db.Query<Token>("SELECT * FROM Token WHERE SubjectId = @SubjectId", new { SubjectId = subject?.ToLowerInvariant() });
        }
    }
}
