/*
 * Tests the data component's SQL Server settings by building a connection string from them and
 * opening one connection, which is disposed at once. Any exception's message is returned as the
 * error, together with false.
 */
using System;
using System.Data.SqlClient;

namespace Norvedex.UAS.Web.Configuration.Validator.Uas
{
    /// <summary>
    /// Opens the SQL Server connection that the data component settings give (the connection string
    /// the publisher writes) and reports why it cannot.
    /// </summary>
    internal class DatabaseValidator
    {
        private readonly Abstractions.Models.DataComponent _dataComponent;

        public DatabaseValidator(Abstractions.Models.DataComponent dataComponent)
        {
            _dataComponent = dataComponent;
        }

        public bool Process(out string error)
        {
            // With a trusted connection the process's Windows account signs in, and UserId and
            // Password are left out; otherwise both go into the string as they stand.
            var connectionString = _dataComponent.TrustedConnection
                ? $"Server={_dataComponent.Server};Database={_dataComponent.Database};Trusted_Connection=True;"
                : $"Server={_dataComponent.Server};Database={_dataComponent.Database};User Id={_dataComponent.UserId};Password={_dataComponent.Password};";
            try
            {
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }

            error = string.Empty;
            return true;
        }
    }
}
