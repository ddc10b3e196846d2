namespace Ixtenex.Quantum.Api.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Threading.Tasks;
    using Ixtenex.Quantum.Api.Extensions;
    using Microsoft.Extensions.Logging;
    using Ixtenex.Service.Common.ApiResponse;
    using Ixtenex.Service.Common.CommonService;
    using Ixtenex.Service.Common.CommonHandler;
    using Ixtenex.Service.Common.UtilityManager;
    using Ixtenex.Quantum.Api.Repositories.DataScripts;
    using Ixtenex.Quantum.Api.Models.APIRequest;
    using Ixtenex.Quantum.Api.Models;

    /// <summary>
    /// Repository for handling Role data in the database.
    /// </summary>
    public class RoleRepository : IRoleRepository
    {
        private readonly ICommonEntityService _commonEntityService; // Service for executing database operations
        private readonly ILogger<RoleRepository> _logger; // Logger for logging errors
        private readonly IAuthenticationContext _authenticationContext; // Context for authentication
        private readonly IRepositoryResponseHandler _responseHandler; // Handler for repository responses

        /// <summary>
        /// Initializes a new instance of the <see cref="RoleRepository"/> class.
        /// </summary>
        /// <param name="commonEntityService">Common entity service for executing database operations.</param>
        /// <param name="logger">Logger for logging errors.</param>
        /// <param name="authenticationContext">Context for authentication.</param>
        /// <param name="responseHandler">Helper class for generating repository response.</param>
        public RoleRepository(ICommonEntityService commonEntityService, ILogger<RoleRepository> logger, IAuthenticationContext authenticationContext, IRepositoryResponseHandler responseHandler)
        {
            _commonEntityService = commonEntityService;
            _logger = logger;
            _authenticationContext = authenticationContext;
            _responseHandler = responseHandler;
        }

        #region Get Role

        /// <inheritdoc/>
        public async Task<object> GetRoleSummary(int pageNo, int pageSize, string search)
        {
            try
            {
                // The DataSet created here is replaced by the result of the stored procedure call
                // below, so it only serves as a typed placeholder until that call returns.
                DataSet summaryDataset = new DataSet(); // Initialize a new DataSet object to store the results
                var userId = await _authenticationContext.GetUserId(); // Get the user ID from the authentication context
                var parameters = new List<SqlParameter>
                {
                    new SqlParameter("@User", userId), // Add the user ID parameter
                    new SqlParameter("@Search", search), // Add the search parameter
                    new SqlParameter("@PageNo", pageNo), // Add the page number parameter
                    new SqlParameter("@PageSize", pageSize) // Add the page size parameter
                };

                // Execute the stored procedure to get the role summary
                summaryDataset = await _commonEntityService.ExecuteAndFetchDataset(RoleScripts.GetRoleSummaryProcedure(), parameters.ToArray(), false);

                // Process the resulting DataSet to get the role summary.
                return summaryDataset.Tables.Count > 0 ? summaryDataset.ProcessSummaryData() : summaryDataset;
            }
            catch (Exception ex)
            {
                // Only the message is logged, so the stack trace is kept only by the rethrow that
                // follows.
                _logger.LogError(ex.Message); // Log the error
                // A bare throw keeps the original stack trace for the caller.
                throw; // Rethrow the exception to be handled by the caller
            }
        }

        #endregion

        #region Get Details

        /// <inheritdoc/>
        public async Task<DataSet> GetRoleDetails(int roleId)
        {
            try
            {
                DataSet resultsDataset = new DataSet(); // Initialize a new DataSet object to store the results
                var userId = await _authenticationContext.GetUserId(); // Get the user ID from the authentication context
                var parameters = new List<SqlParameter>
                {
                    new SqlParameter("@Id", roleId), // Add the role ID parameter
                    new SqlParameter("@User", userId), // Add the user ID parameter
                };

                // Execute the stored procedure to get the role details
                resultsDataset = await _commonEntityService.ExecuteAndFetchDataset(RoleScripts.GetRoleDetailsProcedure(), parameters.ToArray(), false);

                // Name the returned tables
                if (resultsDataset != null && resultsDataset.Tables.Count > 0)
                {
                    // Names are assigned by position: the first result table becomes RoleDetails
                    // and the second ScreenDetails, so the stored procedure must keep returning
                    // them in that order.
                    var tableNames = new[] { "RoleDetails", "ScreenDetails" };
    
                    // Take limits renaming to the known names, so a third result table keeps its
                    // default name and a single-table result renames only RoleDetails without an
                    // index error.
                    resultsDataset.Tables.Cast<DataTable>()
                    .Take(tableNames.Length)
                    .Select((table, index) => new { table, index })
                    .ToList()
                    .ForEach(t => t.table.TableName = tableNames[t.index]);
                }
                return resultsDataset; // Return the DataSet containing the role details
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message); // Log the error
                throw; // Rethrow the exception to be handled by the caller
            }
        }
        #endregion

        #region Get Actions

        /// <inheritdoc/>
        public async Task<DataTable> GetAction(int screenId)
        {
            try
            {
                int userId = await _authenticationContext.GetUserId(); // Get the user ID from the authentication context
                // This table is replaced by the stored procedure result and is never returned as
                // it stands.
                DataTable action = new DataTable();
                var parameters = new List<SqlParameter>
                {
                    new SqlParameter("@User", userId), // Add the user ID parameter
                    new SqlParameter("@ScreenId", screenId) // Add the screen ID parameter
                };
                // Execute the stored procedure to get the screen actions
                action = await _commonEntityService.ExecuteAndFetchDataTable(RoleScripts.GetActionProcedure(), parameters.ToArray(), false);
                return action; // Return the DataTable containing the screen actions
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message); // Log the error
                throw; // Rethrow the exception to be handled by the caller
            }
        }

        #endregion

        #region Upsert

        /// <inheritdoc/>
        public async Task<RepositoryResponse> UpsertRole(RoleRequest role)
        {
            try
            {
                var userId = await _authenticationContext.GetUserId(); // Get the user ID from the authentication context

                // An empty or null detail list is sent as a null table parameter rather than as an
                // empty table, so the procedure must treat a null @t_type_RoleDetails as "no
                // details".
                DataTable roleDetails = role.Details?.Count > 0 ? Utils.ToTableValuedParameter(role.Details) : null; // Parameter for role details

                // The output sizes are fixed here: @OutId is a bigint and @OutMsg is capped at 255
                // characters, so any longer message from the procedure is truncated.
                var parameters = new List<SqlParameter>
                {
                    new SqlParameter("@Role", role.Id), // Add the role ID parameter
                    new SqlParameter("@Name", role.Name), // Add the role name parameter
                    new SqlParameter("@User", userId), // Add the user ID parameter
                    new SqlParameter("@t_type_RoleDetails", roleDetails), // Add the role details parameter
                    new SqlParameter("@OutId", SqlDbType.BigInt) { Direction = ParameterDirection.Output }, // Add output parameter for operation result
                    new SqlParameter("@OutMsg", SqlDbType.VarChar, 255) { Direction = ParameterDirection.Output }, // Add output parameter for operation message
                };

                // Execute the stored procedure without expecting a result set
                var response = await _commonEntityService.ExecuteProcedureWithResult(RoleScripts.UpsertRoleProcedure(), parameters.ToArray());

                // Handle response
                return _responseHandler.ValidateFetchResults(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message); // Log the error
                throw; // Rethrow the exception to be handled by the caller
            }
        }
        #endregion

        #region Delete

        /// <inheritdoc/>
        public async Task<RepositoryResponse> DeleteRole(List<IdTableType> deleteId)
        {
            try
            {
                // Unlike the other methods, this one passes an empty string to GetUserId.
                var userId = await _authenticationContext.GetUserId(""); // Get the user ID from the authentication context
                // A null or empty ID list becomes a null table parameter, so the delete procedure
                // receives no rows to act on.
                DataTable idArray = deleteId?.Count > 0 ? Utils.ToTableValuedParameter(deleteId) : null; // Parameter for the IDs to delete
                // The message output here allows 500 characters, unlike the 255 used by the role
                // upsert.
                var parameters = new List<SqlParameter>
                {
                    new SqlParameter("@User", userId), // Add the user ID parameter
                    new SqlParameter("@t_y_iId", idArray), // Add the Id parameter
                    new SqlParameter("@OutId", SqlDbType.BigInt) { Direction = ParameterDirection.Output }, // Add output parameter for operation result
                    new SqlParameter("@OutMsg", SqlDbType.VarChar, 500) { Direction = ParameterDirection.Output }, // Add output parameter for operation message
                };
                
                // Execute the stored procedure without expecting a result set
                var response = await _commonEntityService.ExecuteProcedureWithResult(RoleScripts.DeleteRoleProcedure(), parameters.ToArray());

                // Handle response
                return _responseHandler.ValidateFetchResults(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message); // Log the error
                throw; // Rethrow the exception to be handled by the caller
            }
        }
        #endregion
    }
}
