/*
 * Writes and reads city rows through stored procedures, each call running inside
 * IDbTransactionService.ExecuteTransactionAsync, which hands a connection and transaction to
 * ICommonEntityService.ExecuteAndFetchDataTable. The callback stores its table in a local captured
 * by the lambda, and that local is read only after the await returns. Upserts are turned into a
 * RepositoryResponse by ValidateFetchResults, which maps the procedure's sentinel ids to error
 * types, while reads return the raw DataTable. Failures are logged by message and rethrown
 * unchanged.
 */
using Ixtenex.Security.WebApi.Enums;
using Ixtenex.Security.WebApi.CommonService;
using System.Data;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Repositories.DataScripts;
using System.Data.SqlClient;

namespace Ixtenex.Security.WebApi.Services
{
    public class CityRepository : ICityRepository
    {
        private readonly IDbTransactionService _dbTransactionService;
        private readonly ICommonEntityService _commonEntityService;
        private readonly ILogger<CityRepository> _logger;

        public CityRepository(ICommonEntityService commonEntityService, IDbTransactionService dbTransactionService, ILogger<CityRepository> logger)
        {
            _commonEntityService = commonEntityService;
            _dbTransactionService = dbTransactionService;
            _logger = logger;
        }

        public async Task<RepositoryResponse> UpsertCity(City city)
        {
            try
            {
                _logger.LogInformation($"Upserting City deatails ");
                var returnValue = new DataTable();
                await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
                {
                    // Id and Name go to @iId and @sName; the -2 case in ValidateFetchResults shows
                    // that the procedure reports an unknown id.
                    var parameters = new List<SqlParameter>
                    {
                        new("@iId", city.Id),
                        new("@sName", city.Name),
                    };
                    returnValue = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, CityScripts.UpsertCityProcedure(), parameters.ToArray());
                });
                _logger.LogInformation("Validating City result.");
                // Gives null rather than a response when the procedure produced no table.
                return ValidateFetchResults(returnValue);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public async Task<DataTable> GetCities(string search)
        {
            try
            {
                _logger.LogInformation($"Fetching City deatails ");
                var city = new DataTable();
                await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
                {
                    // search is passed as given to @search, and any filtering is left to the
                    // procedure.
                    var parameters = new List<SqlParameter>
                    {
                        new("@search", search),
                    };
                    city = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, CityScripts.GetCitiesProcedure(), parameters.ToArray());
                });
                return city;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public async Task<DataTable> GetCitybyId(int id)
        {
            try
            {
                _logger.LogInformation($"Fetching City deatails ");
                var city = new DataTable();
                await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
                {
                    // Runs the same procedure as GetCities, with id as its only parameter and the
                    // name written without @.
                    var parameters = new List<SqlParameter>
                    {
                        new("id", id),
                    };
                    city = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, CityScripts.GetCitiesProcedure(), parameters.ToArray());
                });
                return city;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Reads the iId column of the first row as a status: -1 becomes CONFLICT, -2 becomes
        /// INVALID, and any other value, such as a new id of 42, leaves NONE with a null message.
        /// The table is attached as Data whenever a response is built; a null table gives null, and
        /// an empty one throws on Rows[0].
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
                    message = "City already exist.";
                    break;
                case -2:
                    errorType = ErrorType.INVALID;
                    message = "The City ID does not exist.";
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
