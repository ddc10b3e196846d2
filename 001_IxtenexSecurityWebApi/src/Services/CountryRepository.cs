/*
 * Writes and reads country rows through stored procedures named in CountryScripts. Every call runs
 * inside IDbTransactionService.ExecuteTransactionAsync, whose callback passes the supplied
 * connection and transaction to ICommonEntityService.ExecuteAndFetchDataTable and assigns the
 * result to a captured local that is read after the await. Upsert results go through
 * ValidateFetchResults, which converts the sentinel ids returned by the procedure into a
 * RepositoryResponse, while reads return the DataTable untouched. Exceptions are logged by message
 * and rethrown with their stack trace intact.
 */
using Ixtenex.Security.WebApi.Enums;
using Ixtenex.Security.WebApi.CommonService;
using System.Data;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Repositories.DataScripts;
using System.Data.SqlClient;

namespace Ixtenex.Security.WebApi.Services
{
    public class CountryRepository : ICountryRepository
    {
        private readonly IDbTransactionService _dbTransactionService;
        private readonly ICommonEntityService _commonEntityService;
        private readonly ILogger<CountryRepository> _logger;

        public CountryRepository(ICommonEntityService commonEntityService, IDbTransactionService dbTransactionService, ILogger<CountryRepository> logger)
        {
            _commonEntityService = commonEntityService;
            _dbTransactionService = dbTransactionService;
            _logger = logger;
        }

        public async Task<RepositoryResponse> UpsertCountry(Country country)
        {
            try
            {
                _logger.LogInformation($"Upserting Country deatails ");
                var returnValue = new DataTable();
                await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
                {
                    // country.Id and country.Name are sent as @iId and @sName; the -2 handling
                    // below shows that the procedure signals an id it cannot find.
                    var parameters = new List<SqlParameter>
                    {
                        new("@iId", country.Id),
                        new("@sName", country.Name),
                    };
                    returnValue = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, CountryScripts.UpsertCountryProcedure(), parameters.ToArray());
                });
                _logger.LogInformation("Validating Country result.");
                // Yields null instead of a response if no table came back from the procedure.
                return ValidateFetchResults(returnValue);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public async Task<DataTable> GetCountry(string search)
        {
            try
            {
                _logger.LogInformation($"Fetching Country deatails ");
                var country = new DataTable();
                await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
                {
                    // The search text reaches @search unchanged, so how it matches is decided by
                    // the procedure.
                    var parameters = new List<SqlParameter>
                    {
                        new("@search", search),
                    };
                    country = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, CountryScripts.GetCountryProcedure(), parameters.ToArray());
                });
                return country;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public async Task<DataTable> GetCountrybyId(int id)
        {
            try
            {
                _logger.LogInformation($"Fetching Country deatails ");
                var country = new DataTable();
                await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
                {
                    // Uses the same procedure as GetCountry, sending id as its single parameter
                    // under a name without @.
                    var parameters = new List<SqlParameter>
                    {
                        new("id", id),
                    };
                    country = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, CountryScripts.GetCountryProcedure(), parameters.ToArray());
                });
                return country;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Treats the first row's iId as a status code: -1 maps to CONFLICT, -2 to INVALID, and
        /// anything else, for example a saved id of 7, to NONE with no message. Whenever a response
        /// is built it carries the table as Data; a null table returns null, and a table with no
        /// rows throws on Rows[0].
        /// </summary>
        private static RepositoryResponse ValidateFetchResults(DataTable data)
        {
            string? message = null;
            var errorType = ErrorType.NONE;
            if (data == null)
            {
                return null;
            }

            var result = Convert.ToInt32(data.Rows[0]["iId"]);
            switch (result)
            {
                case -1:
                    errorType = ErrorType.CONFLICT;
                    message = "Country already exist.";
                    break;
                case -2:
                    errorType = ErrorType.INVALID;
                    message = "The Country ID does not exist.";
                    break;
            }

            return new RepositoryResponse
            {
                Data = data,
                ErrorType = errorType,
                ErrorMessage = message
            };
        }
    }
}
