/*
 * Runs a caller-supplied action inside one SQL transaction on a new connection built from the
 * DBConnection setting, committing when the action completes and rolling back when it throws. Any
 * failure, whether in opening, the action, commit or rollback, is logged and rethrown as a new
 * Exception whose message starts with "Database connection error: " and whose inner exception is
 * the original.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Ixtenex.Security.WebApi.Models;
using System.Data.SqlClient;

namespace Ixtenex.Security.WebApi.CommonService
{
    public class DbTransactionService : IDbTransactionService
    {
        private readonly DatabaseConfiguration _dbConfiguration;

        private ILogger<DbTransactionService> _logger;

        public DbTransactionService(IOptionsSnapshot<DatabaseConfiguration> dbConfiguration, ILogger<DbTransactionService> logger)
        {
            this._dbConfiguration = dbConfiguration.Value;
            _logger = logger;
        }
        public async Task ExecuteTransactionAsync(Func<SqlConnection, SqlTransaction, Task> transactionAction)
        {
            try
            {
                using (var connection = new SqlConnection(_dbConfiguration.DBConnection))
                {
                    await connection.OpenAsync();

                    using (var transaction = connection.BeginTransaction())
                    {
                        try
                        {
                            // The action gets both objects because SqlClient rejects commands on
                            // this connection unless their Transaction property is set to this
                            // transaction.
                            await transactionAction(connection, transaction);
                            transaction.Commit();
                        }
                        catch (Exception)
                        {
                            transaction.Rollback();
                            // Rethrowing after the rollback sends the error on to the outer
                            // handler, which logs and wraps it.
                            throw;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw new Exception("Database connection error: " + ex.Message, ex);
            }
        }
    }
}
