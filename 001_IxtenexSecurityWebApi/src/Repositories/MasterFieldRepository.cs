/*
 * Fetches the field definitions for one master. It runs a query with the Masters value as the
 * masterId parameter and returns the resulting DataTable unchanged; any error is logged and
 * rethrown.
 */
using Microsoft.Extensions.DependencyInjection;
using Ixtenex.Security.WebApi.CommonService;
using Ixtenex.Security.WebApi.Enums;
using Ixtenex.Security.WebApi.Repositories.DataScripts;
using System.Data;
using System.Data.SqlClient;

namespace Ixtenex.Security.WebApi.Repositories
{
    public class MasterFieldRepository : IMasterFieldRepository
    {
        private readonly IDbTransactionService _dbTransactionService;
        private readonly ICommonEntityService _commonEntityService;
        private readonly ILogger<MasterFieldRepository> _logger;
        public MasterFieldRepository(ICommonEntityService commonEntityService, IDbTransactionService dbTransactionService, ILogger<MasterFieldRepository> logger)
        {
            _commonEntityService = commonEntityService;
            _dbTransactionService = dbTransactionService;
            _logger = logger;
        }

        public async Task<DataTable> GetMastersField(Masters master)
        {
            try
            {
                _logger.LogInformation($"Fetching Field details for Master ");
                // This empty table is discarded once the query result is assigned, so the caller
                // gets exactly what GetDataTable returns.
                var masterFields = new DataTable();

                var parameters = new List<SqlParameter>();
                parameters.Add(new SqlParameter("masterId", master));

                masterFields = await _commonEntityService.GetDataTable(MasterFieldScripts.GetMastersField(), parameters.ToArray());
                return masterFields;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
    }
}
