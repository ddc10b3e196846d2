using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Microsoft.Extensions.Logging;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.CommonService;
using Ixtenex.Service.Common.CommonHandler;
using Ixtenex.Quantum.Api.Repositories.DataScripts;
using Ixtenex.Quantum.Api.Models.APIRequest;

namespace Ixtenex.Quantum.Api.Repositories
{
    /// <summary>
    /// Repository for handling tag data in the database.
    /// </summary>
    public class TagRepository : ITagRepository
    {
        private readonly ICommonEntityService _commonEntityService; // Service for executing database operations
        private readonly ILogger<TagRepository> _logger; // Logger for logging errors
        private readonly IAuthenticationContext _authenticationContext; // Context for authentication
        private readonly ISqlParameterHelper _sqlParameterHelper; // Helper class to create SQL parameters
        private readonly IRepositoryResponseHandler _responseHandler; // Handler for repository responses
        /// <summary>
        /// Initializes a new instance of the <see cref="TagRepository "/> class.
        /// </summary>
        /// <param name="commonEntityService">Common entity service for executing database operations.</param>
        /// <param name="logger">Logger for logging errors.</param>
        /// <param name="authenticationContext">Context for authentication.</param>
        /// <param name="sqlParameterHelper">Helper class to create SQL parameters.</param>
        /// <param name="responseHandler">Helper class for generating repository response.</param>
        public TagRepository(ICommonEntityService commonEntityService, ILogger<TagRepository> logger, IAuthenticationContext authenticationContext, ISqlParameterHelper sqlParameterHelper, IRepositoryResponseHandler responseHandler)
        {
            _commonEntityService = commonEntityService;
            _logger = logger;
            _authenticationContext = authenticationContext;
            _sqlParameterHelper = sqlParameterHelper;
            _responseHandler = responseHandler;
        }

        #region Tag List
        /// <inheritdoc/>
        public async Task<DataTable> GetTagList(TagListRequest tagListRequest)
        {
            try
            {
                // This table is only a placeholder that the procedure call below replaces.
                var tagListDt = new DataTable(); // Initialize a new DataTable object to store the results
                var userId = await _authenticationContext.GetUserId(); // Get the user ID from the authentication context
                var parameters = new List<SqlParameter>
                {
                    new SqlParameter("@Search", tagListRequest.Search),
                    new SqlParameter("@TagId", tagListRequest.TagId),
                    new SqlParameter("@BE", tagListRequest.BE),
                    new SqlParameter("@Type", tagListRequest.Type),
                    new SqlParameter("@Language", tagListRequest.LanguageId),
                    new SqlParameter("@User", userId), // Add the user ID parameter
                };

                // Execute the stored procedure to get the tag list
                tagListDt = await _commonEntityService.ExecuteAndFetchDataTable(TagScripts.GetTagListProcedure(), parameters.ToArray(), false);

                return tagListDt; // Return the resulting DataTable
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the bare throw that follows keeps the original
                // stack trace.
                _logger.LogError(ex.Message); // Log the error
                throw; // Rethrow the exception to be handled by the caller
            }
        }
        #endregion

        #region ProductUnit
        /// <inheritdoc/>
        public async Task<DataTable> GetProductUnit(ProductUnitRequest request)
        {
            try
            {
                // This placeholder table is discarded once the procedure call returns its own
                // DataTable.
                var result = new DataTable(); // Initialize a new DataTable object to store the results

                var parameters = new List<SqlParameter>
                {
                    new SqlParameter("@Search", request.Search), // Add the search parameter
                    new SqlParameter("@Product", request.Product), // Add the product parameter
                    new SqlParameter("@BE", request.BE),
                    new SqlParameter("@User", await _authenticationContext.GetUserId())
                };
                // Execute the stored procedure to get the product units
                result = await _commonEntityService.ExecuteAndFetchDataTable(TagScripts.GetProductUnitProcedure(), parameters.ToArray(), false);
                return result; // Return the resulting DataTable
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message); // Log the error
                throw; // Rethrow the exception to be handled by the caller
            }
        }
        #endregion

        #region Stock
        /// <inheritdoc/>
        public async Task<DataTable> GetStock(StockRequest stockRequest)
        {
            try
            {
                var result = new DataTable(); // Initialize a new DataTable object to store the results
                var userId = await _authenticationContext.GetUserId(); // Get the user ID from the authentication context
                var parameters = new List<SqlParameter>
                {
                    new SqlParameter("@Product", stockRequest.Product), // Add the product parameter
                    new SqlParameter("@Warehouse", stockRequest.Warehouse), // Add the warehouse parameter
                    new SqlParameter("@BE", stockRequest.BE), // Add the be parameter
                    new SqlParameter("@User", userId), // Add the user ID parameter
                };

                // Execute the stored procedure to get the stock details
                result = await _commonEntityService.ExecuteAndFetchDataTable(TagScripts.GetStockProcedure(), parameters.ToArray(), false);

                return result; // Return the resulting DataTable
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message); // Log the error
                throw; // Rethrow the exception to be handled by the caller
            }
        }
        #endregion

        #region Master Details

        /// <inheritdoc/>
        public async Task<DataTable> GetMasterDetails(MasterDetailsRequest request)
        {
            try
            {
                var result = new DataTable(); // Initialize a new DataTable object to store the results
                var userId = await _authenticationContext.GetUserId(); // Get the user ID from the authentication context
                var parameters = new List<SqlParameter>
                {
                    new SqlParameter("@TagId", request.TagId), // Add the tagId parameter
                    new SqlParameter("@BE", request.BE), // Add the be parameter
                    new SqlParameter("@User", userId), // Add the user ID parameter
                    new SqlParameter("@Id", request.Id), // Add the id parameter
                };

                // Execute the stored procedure to get the master details
                result = await _commonEntityService.ExecuteAndFetchDataTable(TagScripts.GetMasterDetailsProcedure(), parameters.ToArray(), false);

                return result; // Return the resulting DataTable
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message); // Log the error
                throw; // Rethrow the exception to be handled by the caller
            }
        }
        #endregion

        #region Get Product Rate
        /// <inheritdoc/>
        public async Task<DataTable> GetProductRate(ProductRateRequest request)
        {
            try
            {
                var result = new DataTable(); // Initialize a new DataTable object to store the results
                var userId = await _authenticationContext.GetUserId(); // Get the user ID from the authentication context
                var parameters = new List<SqlParameter>
                {
                    new SqlParameter("@ProductId", request.ProductId), // Add the product Id parameter
                    new SqlParameter("@UnitId", request.UnitId), // Add the unit Id parameter
                    new SqlParameter("@BE", request.BE), // Add the be parameter
                    new SqlParameter("@User", userId), // Add the user ID parameter
                    new SqlParameter("@Account", request.Account), // Add the account parameter
                    new SqlParameter("@Currency", request.Currency), // Add the currency parameter
                };
                // Execute the stored procedure to get the product rate
                result = await _commonEntityService.ExecuteAndFetchDataTable(TagScripts.GetProductRateProcedure(), parameters.ToArray(), false);
                return result; // Return the resulting DataTable
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message); // Log the error
                throw; // Rethrow the exception to be handled by the caller
            }
        }
        #endregion

        #region Product Summary
        /// <inheritdoc/>
        public async Task<string> GetProducts(ProductSummaryRequest summaryRequest)
        {
            try
            {
                // This value is overwritten by the procedure call below. Unlike the other tag
                // queries, this method uses FetchDataTableFromProcedure, whose result is checked
                // for null before use.
                DataTable result = new(); // Initialize a new DataTable object to store the results
                var userId = await _authenticationContext.GetUserId(); // Get the user ID from the authentication context
                var parameters = new List<SqlParameter>
                {
                    new SqlParameter("@User", userId), // Add the user ID parameter
                    new SqlParameter("@BE", summaryRequest.Be),
                    new SqlParameter("@Category", summaryRequest.Category),
                    new SqlParameter("@SubCategory", summaryRequest.SubCategory),
                    new SqlParameter("@ItemBrand", summaryRequest.ItemBrand),
                    new SqlParameter("@Type", summaryRequest.Type),
                };

                // Execute the stored procedure to get the product summary
                result = await _commonEntityService.FetchDataTableFromProcedure(TagScripts.GetProductsSummaryProcedure(), parameters.ToArray());
                // A null result from the procedure is reported to the caller as an
                // ArgumentException carrying the "Record(s) Not Found" message.
                if (result == null)
                {
                    throw new ArgumentException("Record(s) Not Found");
                }
                else if (result.Rows.Count == 0)
                {
                    // An empty result still carries its column schema. Every column is made
                    // nullable so that a row of all nulls can be added without violating column
                    // constraints.
                    foreach (DataColumn column in result.Columns)
                    {
                        column.AllowDBNull = true;
                    }
                    // The single blank row makes the serialized JSON an array holding one object
                    // whose properties are all null, instead of an empty array, so the consumer
                    // still sees the column names. For example, columns Id and Name give
                    // [{"Id":null,"Name":null}].
                    DataRow newRow = result.NewRow();
                    result.Rows.Add(newRow);
                }
                // The DataTable is serialized with Newtonsoft.Json, which writes each row as an
                // object keyed by column name.
                return JsonConvert.SerializeObject(result); // Return the serialized DataTable
            }
            catch (Exception ex)
            {
                // A not-found ArgumentException passes through this handler as well, so it is
                // logged before being rethrown.
                _logger.LogError(ex.Message); // Log the error
                throw; // Rethrow the exception to be handled by the caller
            }
        }
        #endregion

        #region Get Subcategory by Category
        /// <inheritdoc/>
        public async Task<DataTable> GetSubcategoryByCategory(int be, int category)
        {
            try
            {
                var result = new DataTable(); // Initialize a new DataTable object to store the results
                var userId = await _authenticationContext.GetUserId(); // Get the user ID from the authentication context
                var parameters = new List<SqlParameter>
                {
                    new SqlParameter("@Category", category), // Add the category parameter
                    new SqlParameter("@BE", be), // Add the be parameter
                    new SqlParameter("@User", userId), // Add the user ID parameter
                };

                // Execute the stored procedure to get the subcategories
                result = await _commonEntityService.ExecuteAndFetchDataTable(TagScripts.GetSubcategoryByCategoryProcedure(), parameters.ToArray(), false);

                return result; // Return the resulting DataTable
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message); // Log the error
                throw; // Rethrow the exception to be handled by the caller
            }
        }
        #endregion

        #region Upsert Address
        /// <inheritdoc/>
        public async Task<RepositoryResponse> UpsertAddress(AddressRequest request)
        {
            try
            {
                #region Create Parameters
                // The list starts empty and is filled by the parameter helper from the request's
                // properties. The two true flags are passed to CreateSqlParametersAsync, and
                // whatever list it returns is what reaches the procedure.
                var parameters = new List<SqlParameter>();
                // No user ID is added here, so any @User value reaching the procedure must be
                // supplied through the helper call.
                var sqlParameters = await _sqlParameterHelper.CreateSqlParametersAsync(request, parameters, true, true);
                #endregion

                // Execute the stored procedure without expecting a result set
                var response = await _commonEntityService.ExecuteProcedureWithResult(TagScripts.UpsertAddressProcedure(), sqlParameters.ToArray());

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

        #region Get Address Details

        /// <inheritdoc/>
        public async Task<DataTable> GetAddressDetails(AddressDetailsRequest request)
        {
            try
            {
                var result = new DataTable(); // Initialize a new DataTable object to store the results
                var userId = await _authenticationContext.GetUserId(); // Get the user ID from the authentication context
                var parameters = new List<SqlParameter>
                {
                    new SqlParameter("@Customer", request.Customer), // Add the customer parameter
                    new SqlParameter("@BE", request.BE), // Add the be parameter
                    new SqlParameter("@User", userId), // Add the user ID parameter
                    new SqlParameter("@Id", request.Id), // Add the id parameter
                };

                // Execute the stored procedure to get the address details
                result = await _commonEntityService.ExecuteAndFetchDataTable(TagScripts.GetAddressProcedure(), parameters.ToArray(), false);

                return result; // Return the resulting DataTable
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
