/*
 * Runs the GSG transaction stored procedures: it reads a summary or a detail set, deletes by a
 * list of ids, and upserts orders, wish lists and carts. Each method takes the caller's user id,
 * channel id or both from the authentication context and gets the procedure name from
 * GsgTransactionScripts, keyed by document type where the method takes one. It then hands an array
 * of SqlParameters to the common entity service. Write methods pass the service result through the
 * response handler to produce a RepositoryResponse. On any failure each method logs the exception
 * message and rethrows.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Ixtenex.Quantum.Api.Enums;
using Ixtenex.Quantum.Api.Interfaces;
using Ixtenex.Quantum.Api.Models.APIRequest;
using System.Data;
using Ixtenex.Quantum.Api.Repositories.DataScripts;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.CommonHandler;
using Ixtenex.Service.Common.CommonService;
using Ixtenex.Service.Common.UtilityManager;
using System.Data.SqlClient;
namespace Ixtenex.Quantum.Api.Repositories
{
    /// <summary>
    /// Keeps no per-call state in fields; each method builds its own parameter list from scratch.
    /// </summary>
    public class GsgTransactionRepository : IGsgTransactionRepository
    {
        private readonly ICommonEntityService _commonEntityService;
        private readonly ILogger<GsgTransactionRepository> _logger;
        private readonly IAuthenticationContext _authenticationContext;
        private readonly IRepositoryResponseHandler _responseHandler;
        private readonly ISqlParameterHelper _sqlParameterHelper;
        public GsgTransactionRepository(ICommonEntityService commonEntityService,
            ILogger<GsgTransactionRepository> logger,
            IAuthenticationContext authenticationContext,
            IRepositoryResponseHandler responseHandler,
            ISqlParameterHelper sqlParameterHelper
            )
        {
            _commonEntityService = commonEntityService;
            _logger = logger;
            _authenticationContext = authenticationContext;
            _responseHandler = responseHandler;
            _sqlParameterHelper = sqlParameterHelper;
        }

        /// <summary>
        /// Returns the summary as JSON text rather than a DataTable. The procedure is picked by
        /// docType, and the call sends be plus the caller's user and channel ids.
        /// </summary>
        public async Task<string> GetTransactionSummary(GsgDocType docType, int be)
        {
            try
            {
                DataTable result = new();
                List<SqlParameter> sqlParameters = new() { 
                    new SqlParameter("@User", await _authenticationContext.GetUserId("")),
                    new SqlParameter("@BE", be),
                    new SqlParameter("@ChannelId", await _authenticationContext.GetChannelId()),
                };
                result = await _commonEntityService.FetchDataTableFromProcedure(GsgTransactionScripts.GetGsgTransactionSummaryProcedure(docType), sqlParameters.ToArray());
                // A null table is treated as not found; the ArgumentException passes through the
                // catch below, so it is logged and rethrown to the caller.
                if (result == null)
                {
                    throw new ArgumentException("Record(s) Not Found");
                }
                // With no rows, Newtonsoft would serialize the table as an empty array and lose
                // the column names. Adding one blank row keeps them, so the JSON becomes a single
                // object whose properties are all null.
                if (result.Rows.Count == 0)
                {
                    // NewRow fills each field with the column default, DBNull unless one is set,
                    // and Rows.Add rejects DBNull in a column that disallows it, so every column
                    // is made nullable first.
                    foreach (DataColumn item in result.Columns)
                    {
                        item.AllowDBNull = true;
                    }
                    result.Rows.Add(result.NewRow());
                }
                return JsonConvert.SerializeObject(result);
            }
            catch (Exception ex)
            {
                // Only the message is logged, not the stack trace; the bare throw rethrows the
                // same exception with its original stack.
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Unlike the summary, this sends no channel id and returns the raw DataSet; a null from
        /// the service is returned as null.
        /// </summary>
        public async Task<DataSet> GetTransactionDetails(int id, GsgDocType docType, int be)
        {
            try
            {
                DataSet result = new();
                var userId = await _authenticationContext.GetUserId("");
                var sqlParams = new List<SqlParameter>
                {
                    new SqlParameter("@Id", id),
                    new SqlParameter("@User", userId),
                    new SqlParameter("@BE", be)
                };
                result = await _commonEntityService.ExecuteAndFetchDataset(
                    GsgTransactionScripts.GetGsgTransactionDetailsProcedure(docType),
                    sqlParams.ToArray(),
                    true);
                // Names the first two tables Header and Body in order. Take caps this at two, so
                // with three tables the third keeps its own name, and with one table only Header
                // is set. ToList is needed because ForEach is a List method.
                if (result != null && result.Tables.Count > 0)
                {
                    string[] tableNames = { "Header", "Body" };
                    result.Tables.Cast<DataTable>()
                        .Take(tableNames.Length)
                        .Select((table, index) => new { table, index })
                        .ToList()
                        .ForEach(t => t.table.TableName = tableNames[t.index]);
                }
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public async Task<RepositoryResponse> DeleteTransaction(DeleteGsgTransactionRequest request)
        {
            try
            {
                var userId = await _authenticationContext.GetUserId("");
                // request.IdCollection?.Count > 0 is false both for a null collection (null
                // compared with 0) and for an empty one, so the table-valued parameter is built
                // only when there is at least one id; otherwise its value is null.
                DataTable? idCollection = request.IdCollection?.Count > 0 ? Utils.ToTableValuedParameter(request.IdCollection) : null;
                // @OutId and @OutMsg are output parameters for the procedure to write back;
                // @OutMsg holds at most 500 characters.
                var sqlParams = new List<SqlParameter>
                {
                    new SqlParameter("@t_type_iId", idCollection),
                    new SqlParameter("@BE", request.BE),
                    new SqlParameter("@User", userId),
                    new SqlParameter("@OutId", SqlDbType.BigInt) { Direction = ParameterDirection.Output },
                    new SqlParameter("@OutMsg", SqlDbType.NVarChar,500) { Direction = ParameterDirection.Output }
                };
                // The procedure name comes from request.DocType, so this one method serves deletes
                // across document types.
                var result = await _commonEntityService.ExecuteProcedureWithResult(
                        GsgTransactionScripts.DeleteGsgTransactionProcedure(request.DocType), sqlParams.ToArray());
                // The raw service result is not returned directly; the response handler turns it
                // into a RepositoryResponse.
                return _responseHandler.ValidateFetchResults(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Sends the order lines as a table-valued parameter, along with whatever the helper
        /// derives from the request.
        /// </summary>
        public async Task<RepositoryResponse> UpsertOrder(OrderRequest request)
        {
            try
            {
                // Uses the same null-or-empty test as DeleteTransaction: a Body that is null or
                // has zero items sends null instead of an empty table.
                DataTable? orderBody = request.Body?.Count > 0 ? Utils.ToTableValuedParameter(request.Body) : null;

                List<SqlParameter> parameters = new()
                {
                    new SqlParameter("@t_type_OrderBody", orderBody),
                    new SqlParameter("@ChannelId", await _authenticationContext.GetChannelId()),
                };

                // The order body and channel parameters go to the helper together with the
                // request, and the collection it returns is what reaches the procedure.
                var sqlParams = await _sqlParameterHelper.CreateSqlParametersAsync(request,parameters,true,true);

                var result = await _commonEntityService.ExecuteProcedureWithResult(
                    GsgTransactionScripts.UpsertOrderRequestProcedure(), sqlParams.ToArray());

                return _responseHandler.ValidateFetchResults(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Follows the same flow as UpsertOrder but has no table-valued body, and the procedure
        /// name takes no document type.
        /// </summary>
        public async Task<RepositoryResponse> UpsertWishList(WishListRequest request)
        {
            try
            {
                List<SqlParameter> parameters = new() { new SqlParameter("@ChannelId", await _authenticationContext.GetChannelId()) };
                // Besides the channel, every argument comes from the request object through the
                // helper. The two true flags are the same ones UpsertOrder and UpsertCart use.
                var sqlParams = await _sqlParameterHelper.CreateSqlParametersAsync(request,parameters,true,true); 
                var result = await _commonEntityService.ExecuteProcedureWithResult(
                    GsgTransactionScripts.UpsertWishListProcedure(), sqlParams.ToArray());
                return _responseHandler.ValidateFetchResults(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Has the same shape as UpsertWishList and differs only in the request type and the
        /// procedure called.
        /// </summary>
        public async Task<RepositoryResponse> UpsertCart(CartRequest request)
        {
            try
            {
                List<SqlParameter> parameters = new() { new SqlParameter("@ChannelId", await _authenticationContext.GetChannelId()) };
                var sqlParams = await _sqlParameterHelper.CreateSqlParametersAsync(request, parameters, true, true);
                var result = await _commonEntityService.ExecuteProcedureWithResult(
                    GsgTransactionScripts.UpsertCartProcedure(), sqlParams.ToArray());

                return _responseHandler.ValidateFetchResults(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
    }
}
