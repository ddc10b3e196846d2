using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Ixtenex.Service.Common.ApiResponse;
using Microsoft.Extensions.Configuration;

namespace Ixtenex.Service.Common.CommonService
{
    /// <summary>
    /// Stored procedures on the caller's company database: the database named by the token's
    /// DataBase claim, on the server of ConnectionStrings:DefaultDBConnection.
    /// </summary>
    public interface ICommonEntityService
    {
        /// <summary>
        /// The first result set, or null when the procedure returns none (so a procedure tells "not
        /// found" by selecting nothing). The flag is accepted for the callers' signature and does
        /// not change the call.
        /// </summary>
        Task<DataTable> ExecuteAndFetchDataTable(string procedureName, SqlParameter[] parameters, bool flag = false);
        /// <summary>Every result set; a DataSet with no tables when there is none.</summary>
        Task<DataSet> ExecuteAndFetchDataset(string procedureName, SqlParameter[] parameters, bool flag = false);
        /// <summary>@OutId, @OutMsg and the first result set (null when there is none).</summary>
        Task<ProcedureResponse> ExecuteProcedureWithResult(string procedureName, SqlParameter[] parameters);
        Task<bool> ExecuteProcedure(string procedureName, SqlParameter[] parameters);
        /// <summary>The first column of the first row, or default when there is none.</summary>
        Task<T> ExecuteScalar<T>(string procedureName, SqlParameter[] parameters, bool flag = false);
        /// <summary>The first result set, empty when it has no rows; null only when there is no set.</summary>
        Task<DataTable?> FetchDataTableFromProcedure(string procedureName, SqlParameter[] parameters);
        /// <summary>Inserts the table's rows into the named table, columns matched by name.</summary>
        Task BulkCopyForImport(string tableName, DataTable table);
        /// <summary>The first result set, one T per row, columns matched to properties by name.</summary>
        Task<IEnumerable<T>> GetAllEntitiesAsync<T>(string procedureName, SqlParameter[] parameters) where T : new();
    }

    /// <summary>
    /// Stored procedures on the default (company directory) database, ConnectionStrings:DefaultDBConnection.
    /// </summary>
    public interface IDefaultEntityService
    {
        Task<ProcedureResponse> ExecuteProcedureWithResult(string procedureName, SqlParameter[] parameters);
        Task<DataTable> ExecuteAndFetchDataTable(string procedureName, SqlParameter[] parameters);
    }

    public class CommonEntityService : ICommonEntityService
    {
        public const string DefaultConnectionName = "DefaultDBConnection";
        private readonly IConfiguration _configuration;
        private readonly IAuthenticationContext? _authenticationContext;

        public CommonEntityService(IConfiguration configuration, IAuthenticationContext authenticationContext)
        {
            _configuration = configuration;
            _authenticationContext = authenticationContext;
        }

        protected CommonEntityService(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public async Task<DataTable> ExecuteAndFetchDataTable(string procedureName, SqlParameter[] parameters, bool flag = false) =>
            FirstTable(await Run(procedureName, parameters))!;

        public Task<DataSet> ExecuteAndFetchDataset(string procedureName, SqlParameter[] parameters, bool flag = false) => Run(procedureName, parameters);

        public async Task<ProcedureResponse> ExecuteProcedureWithResult(string procedureName, SqlParameter[] parameters)
        {
            var dataSet = await Run(procedureName, parameters);
            return new ProcedureResponse
            {
                OutputId = Convert.ToInt32(Output(parameters, "@OutId") ?? 0),
                OutputMessage = Output(parameters, "@OutMsg")?.ToString(),
                Data = FirstTable(dataSet)
            };
        }

        public async Task<bool> ExecuteProcedure(string procedureName, SqlParameter[] parameters)
        {
            await Run(procedureName, parameters);
            return true;
        }

        public async Task<T> ExecuteScalar<T>(string procedureName, SqlParameter[] parameters, bool flag = false)
        {
            var table = FirstTable(await Run(procedureName, parameters));
            object? value = table?.Rows.Count > 0 && table.Columns.Count > 0 ? table.Rows[0][0] : null;
            if (value == null || value is DBNull)
                return default!;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)(value is T ? value : Convert.ChangeType(value, type));
        }

        public async Task<DataTable?> FetchDataTableFromProcedure(string procedureName, SqlParameter[] parameters) =>
            FirstTable(await Run(procedureName, parameters));

        public async Task BulkCopyForImport(string tableName, DataTable table)
        {
            using var connection = new SqlConnection(await ConnectionString());
            await connection.OpenAsync();
            using var bulkCopy = new SqlBulkCopy(connection) { DestinationTableName = tableName };
            await bulkCopy.WriteToServerAsync(table);
        }

        public async Task<IEnumerable<T>> GetAllEntitiesAsync<T>(string procedureName, SqlParameter[] parameters) where T : new()
        {
            var table = FirstTable(await Run(procedureName, parameters));
            var list = new List<T>();
            if (table == null)
                return list;
            var properties = typeof(T).GetProperties().Where(p => p.CanWrite && table.Columns.Contains(p.Name)).ToList();
            foreach (DataRow row in table.Rows)
            {
                var item = new T();
                foreach (var property in properties)
                {
                    object value = row[property.Name];
                    if (value is DBNull)
                        continue;
                    var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    property.SetValue(item, type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type));
                }
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// The default connection with its Database set to the token's company database, if any.
        /// </summary>
        protected virtual async Task<string> ConnectionString()
        {
            string connectionString = DefaultConnectionString();
            string database = _authenticationContext == null ? string.Empty : await _authenticationContext.GetDatabase();
            if (string.IsNullOrEmpty(database))
                return connectionString;
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            builder["Database"] = database;
            return builder.ConnectionString;
        }

        protected string DefaultConnectionString() =>
            _configuration.GetConnectionString(DefaultConnectionName) ?? throw new InvalidOperationException($"ConnectionStrings:{DefaultConnectionName} is not set.");

        private async Task<DataSet> Run(string procedureName, SqlParameter[] parameters)
        {
            using var connection = new SqlConnection(await ConnectionString());
            await connection.OpenAsync();
            var command = new SqlCommand(procedureName, connection) { CommandType = CommandType.StoredProcedure };
            command.Parameters.AddRange(parameters ?? []);
            var dataSet = new DataSet();
            new SqlDataAdapter(command).Fill(dataSet);
            return dataSet;
        }

        private static DataTable? FirstTable(DataSet dataSet) => dataSet.Tables.Count > 0 ? dataSet.Tables[0] : null;

        private static object? Output(SqlParameter[] parameters, string name)
        {
            var value = parameters?.FirstOrDefault(p => p.Direction != ParameterDirection.Input &&
                string.Equals(p.ParameterName.TrimStart('@'), name.TrimStart('@'), StringComparison.OrdinalIgnoreCase))?.Value;
            return value is DBNull ? null : value;
        }
    }

    public class DefaultEntityService : CommonEntityService, IDefaultEntityService
    {
        public DefaultEntityService(IConfiguration configuration) : base(configuration)
        {
        }

        public Task<DataTable> ExecuteAndFetchDataTable(string procedureName, SqlParameter[] parameters) =>
            ExecuteAndFetchDataTable(procedureName, parameters, false);

        protected override Task<string> ConnectionString() => Task.FromResult(DefaultConnectionString());
    }
}
