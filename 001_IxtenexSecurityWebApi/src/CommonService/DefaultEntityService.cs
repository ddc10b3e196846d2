/*
 * Runs a text SQL query, with optional parameters, against the DefaultDBConnection setting and
 * returns the rows as a DataTable. Each call opens its own connection and disposes it afterwards.
 * Errors are logged and rethrown unchanged.
 */
using System.Data;
using System.Data.SqlClient;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Ixtenex.Security.WebApi.Models;

namespace Ixtenex.Security.WebApi.CommonService
{
    public class DefaultEntityService : IDefaultEntityService
    {
        private readonly DatabaseConfiguration _dbConfiguration;

        private readonly ILogger<CommonEntityService> _logger;

        public DefaultEntityService(IOptions<DatabaseConfiguration> dbConfiguration, ILogger<CommonEntityService> logger)
        {
            this._dbConfiguration = dbConfiguration.Value;
            _logger = logger;
        }


        public async Task<DataTable> GetDataTable(string query, SqlParameter[]? parameters = null)
        {
            try
            {
                using (SqlConnection connection = new(_dbConfiguration.DefaultDBConnection))
                {
                    if (connection.State != ConnectionState.Open)
                        await connection.OpenAsync();

                    using (SqlCommand command = new(query, connection))
                    {
                        DataTable dt = new DataTable();

                        command.CommandType = CommandType.Text;
                        if (parameters != null)
                        {
                            // A SqlParameter can sit in only one command's collection, so the same
                            // array cannot be passed to a second call while this command still
                            // holds it.
                            command.Parameters.AddRange(parameters);
                        }

                        SqlDataAdapter da = new SqlDataAdapter(command);
                        // Fill runs synchronously, even though the method itself is async.
                        da.Fill(dt);

                        // A query that returns zero rows gives null, not an empty table, so
                        // callers must test for null before reading Rows.
                        return dt.Rows.Count > 0 ? dt : null;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
    }
}
