/*
 * Reads and writes file-name records through ICommonEntityService. InsertFile runs a stored
 * procedure inside a transaction opened by IDbTransactionService, while GetFile and
 * GetFilesByParentId run a query and read the sFileName column of the returned DataTable. Each
 * method logs an exception's message and rethrows it, so callers still receive the original error.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Ixtenex.Security.WebApi.CommonService;
using Ixtenex.Security.WebApi.Controllers;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Models.ApiResponse;
using Ixtenex.Security.WebApi.Repositories.DataScripts;
using System.Data;
using System.Data.SqlClient;


namespace Ixtenex.Security.WebApi.Repositories
{
    public class FileRepository : IFileRepository
    {
        private readonly IDbTransactionService _dbTransactionService;
        private readonly ICommonEntityService _commonEntityService;
        private readonly ILogger<FileRepository> _logger;

        public FileRepository(ICommonEntityService commonEntityService, IDbTransactionService dbTransactionService, ILogger<FileRepository> logger)
        {
            _commonEntityService = commonEntityService;
            _dbTransactionService = dbTransactionService;
            _logger = logger;
        }

        public async Task<bool> InsertFile(string fileName)
        {
            // The lambda captures this local, so the value the stored procedure sets inside the
            // transaction callback is what gets returned once ExecuteTransactionAsync completes.
            bool returnValue;
            try
            {
                returnValue = false;
                await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
                {
                    // The procedure uses the service's connection and transaction, so it runs
                    // within that transaction; @v_Newid is sent as -1 alongside the file name.
                    var parameter = new List<SqlParameter>()
                    {
                        new SqlParameter("@v_Newid", -1),
                        new SqlParameter("@v_sFileName", fileName)
                    };
                    returnValue = await _commonEntityService.ExecuteStoredProcedure(connection, transaction, FileScripts.InsertFileProcedure(), parameter.ToArray());
                });
                _logger.LogInformation("Transaction completed successfully");
                return returnValue;
            }
            catch (Exception ex)
            {
                // Using throw; rather than throw ex keeps the original stack trace after logging.
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public async Task<string> GetFile(int id)
        {
            try
            {
                var parameters = new List<SqlParameter>();
                parameters.Add(new SqlParameter("id", id));

                var file = await _commonEntityService.GetDataTable(FileScripts.GetFileByIdSql(), parameters.ToArray());
                // A null table and an empty one both become a FileNotFoundException, which the
                // catch below logs and rethrows; when several rows match, only the first row's
                // name is returned.
                if (file == null || file.Rows.Count == 0)
                {
                    throw new FileNotFoundException("File not found");
                }
                // A DBNull in sFileName makes this cast throw InvalidCastException.
                return (string)file.Rows[0]["sFileName"];
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public async Task<List<string>> GetFilesByParentId(int id)
        {
            try
            {
                var parameters = new List<SqlParameter> { new SqlParameter("id", id) };
                var dt = await _commonEntityService.GetDataTable(FileScripts.GetFileByIdSql(), parameters.ToArray());

                // Only a null table throws here; an empty table yields an empty list, unlike
                // GetFile.
                var file = dt ?? throw new FileNotFoundException("File not found");
                var filenames = new List<string>();

                foreach (DataRow row in file.Rows)
                {
                    filenames.Add((string)row["sFileName"]);
                }

                return filenames;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
    }
}
