/*
 * Runs ADO.NET commands for the data layer. Text queries get a fresh connection to the configured
 * DBConnection, while stored procedures run on a connection and transaction that the caller owns
 * and keeps open. Every path builds its command through CreateCommand. Reads fill a DataSet
 * through Fill, which also disposes the command. The table methods keep only the first result
 * table and turn an empty one into null.
 */
using System.Data;
using System.Data.SqlClient;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Ixtenex.Security.WebApi.Models;

namespace Ixtenex.Security.WebApi.CommonService
{
    public class CommonEntityService : ICommonEntityService
    {
        private readonly DatabaseConfiguration _dbConfiguration;

        public CommonEntityService(IOptionsSnapshot<DatabaseConfiguration> dbConfiguration)
        {
            // IOptionsSnapshot is resolved per scope, so the connection string is read once per
            // request and kept for this instance.
            _dbConfiguration = dbConfiguration.Value;
        }

        public async Task<DataTable> GetDataTable(string query, SqlParameter[]? parameters = null)
        {
            using SqlConnection connection = new(_dbConfiguration.DBConnection);
            await connection.OpenAsync();
            // The connection is opened before Fill, so the adapter leaves it open and the using
            // declaration closes it when the method returns.
            DataTable table = Fill(new DataSet(), CreateCommand(connection, null, query, CommandType.Text, parameters)).Tables.Cast<DataTable>().FirstOrDefault();
            return table?.Rows.Count > 0 ? table : null;
        }

        public DataTable ExecuteAndFetchDataTable(SqlConnection connection, SqlTransaction transaction, string procedureName, SqlParameter[]? parameters)
        {
            DataTable table = ExecuteAndFetchDataset(connection, transaction, procedureName, parameters).Tables.Cast<DataTable>().FirstOrDefault();
            return table?.Rows.Count > 0 ? table : null;
        }

        public DataSet ExecuteAndFetchDataset(SqlConnection connection, SqlTransaction transaction, string procedureName, SqlParameter[]? parameters)
        {
            return Fill(new DataSet(), CreateCommand(connection, transaction, procedureName, CommandType.StoredProcedure, parameters));
        }

        public async Task<bool> ExecuteStoredProcedure(SqlConnection connection, SqlTransaction transaction, string procedureName, SqlParameter[]? parameters)
        {
            using SqlCommand command = CreateCommand(connection, transaction, procedureName, CommandType.StoredProcedure, parameters);
            return await command.ExecuteNonQueryAsync() > 0;
        }

        public async Task<IEnumerable<T>> GetAllEntitiesAsync<T>(string query, SqlParameter[]? parameters = null)
        {
            DataTable table = await GetDataTable(query, parameters);
            // The table goes through JSON: Newtonsoft writes a DataTable as an array of row
            // objects keyed by column name, which then deserializes into List<T>. A null table
            // gives an empty sequence instead of null.
            return table == null ? [] : JsonConvert.DeserializeObject<List<T>>(JsonConvert.SerializeObject(table));
        }

        private static SqlCommand CreateCommand(SqlConnection connection, SqlTransaction? transaction, string commandText, CommandType commandType, SqlParameter[]? parameters)
        {
            SqlCommand command = new(commandText, connection) { CommandType = commandType, Transaction = transaction };
            if (parameters != null)
                command.Parameters.AddRange(parameters);
            return command;
        }

        private static DataSet Fill(DataSet dataSet, SqlCommand command)
        {
            // Disposing the command leaves the caller's connection open, so the transaction-bound
            // overloads can go on using it.
            using (command)
                new SqlDataAdapter(command).Fill(dataSet);
            return dataSet;
        }
    }
}
