/*
 * Stores and reads department records through stored procedures. Each call runs inside a callback
 * handed to the transaction service, which supplies the connection and transaction that the common
 * entity service uses to run the procedure and return a DataTable. The upsert passes that table to
 * ValidateFetchResults, which turns the iId status in its first row into a RepositoryResponse. The
 * read methods return the table as is. Every public method logs the exception message and rethrows
 * it.
 */
using System.Data;
using Ixtenex.Security.WebApi.CommonService;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Repositories.DataScripts;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using Ixtenex.Security.WebApi.Enums;

namespace Ixtenex.Security.WebApi.Services
{
    /// <summary>
    /// DepartmentRepository.
    /// </summary>
    public class DepartmentRepository : IDepartmentRepository
    {
        /// <summary>
        /// Runs each database step inside a callback that receives a connection and a transaction;
        /// this class never opens a connection itself.
        /// </summary>
        private readonly IDbTransactionService _dbTransactionService;
        /// <summary>
        /// Executes the given procedure on the supplied connection and transaction; its DataTable
        /// result is what each method here returns or validates.
        /// </summary>
        private readonly ICommonEntityService _commonEntityService;
        private readonly ILogger<DepartmentRepository> _logger;

        public DepartmentRepository(ICommonEntityService commonEntityService, IDbTransactionService dbTransactionService, ILogger<DepartmentRepository> logger)

        {
            _commonEntityService = commonEntityService;
            _dbTransactionService = dbTransactionService;
            _logger = logger;
        }

        /// <summary>
        /// Method to upsert the Department details
        /// </summary>
        /// <param name="department"></param>
        /// <returns></returns>
        public async Task<RepositoryResponse> UpsertDepartment(Department department)
        {
            // Assigned before the callback so the variable can be read after it; the callback
            // replaces it with the procedure reply.
            DataTable returnValue;
            try
            {
                _logger.LogInformation("Upserting Department deatails ");
                returnValue = new DataTable();
                await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
                {
                    // The id goes to the procedure as @iId, but the outcome is decided by the iId
                    // in the procedure's reply row, not by this value.
                    var parameters = new List<SqlParameter>
                     {
                         new SqlParameter("@iId", department.Id),
                         new SqlParameter("@sName", department.Name)
                     };
                    returnValue = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, DepartmentScripts.UpsertDepartmentProcedure(), parameters.ToArray());

                });
                _logger.LogInformation("Validating Department result.");
                // Validation runs after the transaction call has returned, so a status such as -1
                // comes back as a response and not as an exception.
                return ValidateFetchResults(returnValue);

            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                // The bare throw rethrows the same exception with its original stack trace, so
                // callers see the database error itself.
                throw;
            }

        }

        /// <summary>
        /// Method to Get the Department details
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public async Task<DataTable> GetDepartment(string search)
        {
            DataTable department;
            try
            {
                _logger.LogInformation("Fetching Department deatails ");
                department = new DataTable();
                await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
                {
                    // The search text is passed unchanged as @search; any filtering is done by the
                    // procedure.
                    var parameters = new List<SqlParameter>
                    {
                        new SqlParameter("@search", search)
                    };
                    department = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, DepartmentScripts.GetDepartmentProcedure(), parameters.ToArray());

                });
                return department;

            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }

        }

        /// <summary>
        /// Method to Get the Departmentbyid details
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<DataTable> GetDepartmentbyId(int id)
        {
            DataTable department;
            try
            {
                _logger.LogInformation("Fetching Department deatails ");
                department = new DataTable();
                await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
                {
                    var parameters = new List<SqlParameter>
                    {
                        new SqlParameter("id", id)
                    };
                    // Uses the same procedure as GetDepartment, with the id as its only parameter.
                    department = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, DepartmentScripts.GetDepartmentProcedure(), parameters.ToArray());

                });
                return department;



            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }

        }

        /// <summary>
        /// Method to validate fetch resulr
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static RepositoryResponse ValidateFetchResults(DataTable data)
        {
            string? errorMessage = null;
            var errorType = ErrorType.NONE;

            // A null table gives a null response, so callers must check for null before reading
            // ErrorType.
            if (data == null)
            {
                return null;
            }
            // Reads the status from the iId column of the first row; a table with no rows makes
            // this indexer throw.
            var returnValue = Convert.ToInt32(data.Rows[0]["iId"]);
            // Example: -2 gives INVALID, -1 gives CONFLICT, and any other value such as 7 keeps
            // NONE with a null message, meaning the upsert succeeded.
            switch (returnValue)
            {
                case -2:
                    errorType = ErrorType.INVALID;
                    errorMessage = $"The Department ID does not exist.";
                    break;
                


                case -1:
                    errorType = ErrorType.CONFLICT;
                    errorMessage = "Department already exist.";
                    break;


            }

            // Data holds the whole table in every case, so on success a caller can read the stored
            // id from it.
            return new RepositoryResponse
            {
                Data = data,
                ErrorType = errorType,
                ErrorMessage = errorMessage
            };
        }

    }

    

}
