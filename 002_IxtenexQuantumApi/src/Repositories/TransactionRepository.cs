/*
 * Bridges the procurement endpoints to stored procedures. Reads build their SqlParameter lists by
 * hand and return a table, a data set, JSON or a scalar. Writes go through the shared parameter
 * helper and then the response handler, which turns the procedure's result into a
 * RepositoryResponse. Lists in requests become table-valued parameters through Table, which sends
 * null for a missing or empty list. Summary and history reads are serialized to JSON for the
 * request cache to page and search. Every public method logs the exception message and rethrows
 * the same exception.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Ixtenex.Quantum.Api.Enums;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Repositories.DataScripts;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.CommonHandler;
using Ixtenex.Service.Common.CommonService;
using Ixtenex.Service.Common.UtilityManager;
using System.Data;
using System.Data.SqlClient;

namespace Ixtenex.Quantum.Api.Repositories
{
    /// <summary>
    /// Repository for the purchase-request, RFQ, quotation, order and invoice flow. Every call runs a
    /// procedure named by TransactionScripts; the user id comes from the authentication context.
    /// </summary>
    public class TransactionRepository : ITransactionRepository
    {
        /// <summary>
        /// Names given, in order, to the first four result sets of GetTransactionDetails; any sets
        /// beyond four keep their default names.
        /// </summary>
        private static readonly string[] DetailTableNames = { "Header", "Body", "Attachments", "Invoices" };
        private readonly ICommonEntityService _commonEntityService;
        private readonly ILogger<TransactionRepository> _logger;
        private readonly IAuthenticationContext _authenticationContext;
        /// <summary>
        /// Turns each write procedure's result into a RepositoryResponse, the same way for every
        /// write method.
        /// </summary>
        private readonly IRepositoryResponseHandler _responseHandler;
        /// <summary>
        /// Builds parameter lists for the write procedures, while the reads build theirs by hand.
        /// </summary>
        private readonly ISqlParameterHelper _sqlParameterHelper;

        public TransactionRepository(ICommonEntityService commonEntityService,
            ILogger<TransactionRepository> logger,
            IAuthenticationContext authenticationContext,
            IRepositoryResponseHandler responseHandler,
            ISqlParameterHelper sqlParameterHelper)
        {
            _commonEntityService = commonEntityService;
            _logger = logger;
            _authenticationContext = authenticationContext;
            _responseHandler = responseHandler;
            _sqlParameterHelper = sqlParameterHelper;
        }

        public async Task<DataTable> GetDocNo(int docType, int transid, int bE, int type)
        {
            try
            {
                // The user id is awaited from the token claims while the list is built, so each
                // call reads it fresh.
                List<SqlParameter> parameters =
                [
                    new SqlParameter("@DocType", docType),
                    new SqlParameter("@TransId", transid),
                    new SqlParameter("@BE", bE),
                    new SqlParameter("@Type", type),
                    new SqlParameter("@User", await _authenticationContext.GetUserId())
                ];
                return await _commonEntityService.ExecuteAndFetchDataTable(TransactionScripts.GetDocNoProcedure(), parameters.ToArray());
            }
            catch (Exception ex)
            {
                // Only the message text is logged, and the bare throw rethrows the same exception
                // with its original stack trace.
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Every row of the document type as JSON; the cache pages and searches it.
        /// </summary>
        public async Task<string> GetTransactionSummary(DocType docType, int be, int? type)
        {
            try
            {
                List<SqlParameter> parameters =
                [
                    new SqlParameter("@User", await _authenticationContext.GetUserId()),
                    new SqlParameter("@BE", be),
                    new SqlParameter("@Type", type)
                ];
                // FetchJson throws when the procedure returns no table, so a missing result
                // arrives here as an ArgumentException that is logged and rethrown.
                return await FetchJson(TransactionScripts.GetTransactionSummaryProcedure(docType), parameters);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// The result sets are named Header, Body, Attachments and Invoices in the order the
        /// procedure returns them.
        /// </summary>
        public async Task<DataSet> GetTransactionDetails(int id, DocType docType, int be, int? revision)
        {
            try
            {
                List<SqlParameter> parameters =
                [
                    new SqlParameter("@Id", id),
                    new SqlParameter("@BE", be),
                    new SqlParameter("@Revision", revision),
                    new SqlParameter("@User", await _authenticationContext.GetUserId())
                ];
                // The whole data set is fetched rather than one table, because the details
                // procedure returns several result sets.
                DataSet result = await _commonEntityService.ExecuteAndFetchDataset(TransactionScripts.GetTransactionDetailsProcedure(docType), parameters.ToArray(), true);
                // Pairs each of the first four tables with its position. For example, a procedure
                // returning three sets gets Header, Body and Attachments, and a fifth set would
                // keep its default name.
                foreach (var (table, index) in result.Tables.Cast<DataTable>().Take(DetailTableNames.Length).Select((table, index) => (table, index)))
                {
                    table.TableName = DetailTableNames[index];
                }
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public async Task<DataTable> GetTransactionList(TransactionListRequest request)
        {
            try
            {
                List<SqlParameter> parameters =
                [
                    new SqlParameter("@Search", request.Search),
                    new SqlParameter("@BE", request.BE),
                    new SqlParameter("@TransId", request.TransId),
                    new SqlParameter("@Type", request.Type),
                    new SqlParameter("@User", await _authenticationContext.GetUserId())
                ];
                // The procedure is chosen by request.docType, while @TransId, @Type and @Search
                // are passed to it as filters rather than applied here.
                return await _commonEntityService.ExecuteAndFetchDataTable(TransactionScripts.GetTransactionListProcedure(request.docType), parameters.ToArray());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public async Task<RepositoryResponse> DeleteTransaction(DeleteTransactionRequest request)
        {
            try
            {
                // No request object is passed, so the parameters are just these two plus whatever
                // the helper adds by default. Table sends null when IdCollection is null or empty,
                // because rows?.Count > 0 is false in both cases.
                var parameters = await _sqlParameterHelper.CreateSqlParametersAsync<object?>(null,
                [
                    new SqlParameter("@t_type_iId", Table(request.IdCollection)),
                    new SqlParameter("@BE", request.BE)
                ]);
                var result = await _commonEntityService.ExecuteProcedureWithResult(TransactionScripts.DeleteTransactionProcedure(request.DocType), parameters.ToArray());
                return _responseHandler.ValidateFetchResults(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public async Task<DataTable> GetDocList(DocListRequest request)
        {
            try
            {
                List<SqlParameter> parameters =
                [
                    new SqlParameter("@Search", request.Search),
                    new SqlParameter("@Type", request.Type),
                    new SqlParameter("@BE", request.BE),
                    new SqlParameter("@User", await _authenticationContext.GetUserId())
                ];
                // Unlike the other list reads, the procedure name does not depend on a document
                // type; Type is only a parameter.
                return await _commonEntityService.ExecuteAndFetchDataTable(TransactionScripts.GetDocListProcedure(), parameters.ToArray());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public async Task<RepositoryResponse> UpdateTransactionAttachments(TransactionAttachmentRequest request, List<AttachmentTableType> transactionAttachments)
        {
            try
            {
                var parameters = await _sqlParameterHelper.CreateSqlParametersAsync<object?>(null,
                [
                    new SqlParameter("@TransId", request.TransId),
                    new SqlParameter("@DocType", (int)request.DocType),
                    new SqlParameter("@BE", request.BE),
                    new SqlParameter("@t_type_Atc", Table(transactionAttachments))
                ]);
                var result = await _commonEntityService.ExecuteProcedureWithResult(TransactionScripts.TransactionAttachmentProcedure(), parameters.ToArray());
                return _responseHandler.ValidateFetchResults(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public async Task<RepositoryResponse> DeleteTransactionAttachments(DeleteTransactionAttachments deleteRequest)
        {
            try
            {
                // One attachment is identified by transaction, @TransdtId and serial number,
                // together with DocType, BE and Type.
                var parameters = await _sqlParameterHelper.CreateSqlParametersAsync<object?>(null,
                [
                    new SqlParameter("@TransId", deleteRequest.TransId),
                    new SqlParameter("@TransdtId", deleteRequest.TransdtId),
                    new SqlParameter("@SLNo", deleteRequest.SlNo),
                    new SqlParameter("@DocType", (int)deleteRequest.DocType),
                    new SqlParameter("@BE", deleteRequest.BE),
                    new SqlParameter("@Type", deleteRequest.Type)
                ]);
                var result = await _commonEntityService.ExecuteProcedureWithResult(TransactionScripts.DeleteTransactionAttachmentsProcedure(), parameters.ToArray());
                return _responseHandler.ValidateFetchResults(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// The lines go as one table-valued parameter, each with its own attachments nested; the
        /// header attachments as another.
        /// </summary>
        public Task<RepositoryResponse> UpsertPurchaseRequest(PurchaseRequest request) =>
            Upsert(TransactionScripts.UpsertPurchaseRequestProcedure(), request,
                ("@t_type_PRBody", Table(request.Body)), ("@t_type_Atc", Table(request.Attachments)));

        /// <summary>
        /// Same shape as the purchase request: the quotation lines and the header attachments go as
        /// two table-valued parameters, each null when its list is empty.
        /// </summary>
        public Task<RepositoryResponse> UpsertQuotation(QuotationRequest request) =>
            Upsert(TransactionScripts.UpsertQuotationProcedure(), request,
                ("@t_type_QuotationBody", Table(request.Body)), ("@t_type_Atc", Table(request.Attachments)));

        /// <summary>
        /// Authorization and negotiation pass no tables; only the request's own fields reach the
        /// procedure through the helper.
        /// </summary>
        public Task<RepositoryResponse> AuthorizeQuotation(QuotationAuthorizeRequest request) =>
            Upsert(TransactionScripts.AuthorizeQuotationProcedure(), request);

        public Task<RepositoryResponse> NegotiateQuotation(QuotationNegotiationRequest request) =>
            Upsert(TransactionScripts.NegotiateQuotationProcedure(), request);

        /// <summary>
        /// The procedure answers the whole analysis as one JSON text, or nothing when the request
        /// has no quotation.
        /// </summary>
        public async Task<string> GetQuotationAnalysis(int headerId_PR, int be)
        {
            try
            {
                List<SqlParameter> parameters =
                [
                    new SqlParameter("@HeaderId_PR", headerId_PR),
                    new SqlParameter("@BE", be),
                    new SqlParameter("@User", await _authenticationContext.GetUserId())
                ];
                // The JSON text comes back as the procedure returns it, without parsing.
                return await _commonEntityService.ExecuteScalar<string>(TransactionScripts.GetQuotationAnalysisProcedure(), parameters.ToArray(), true);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public async Task<RepositoryResponse> UpdateWinningQuotation(int be, List<IdQuantityTableType> idCollection)
        {
            try
            {
                // The whole collection goes as one table-valued parameter, which is null when the
                // list is empty.
                var parameters = await _sqlParameterHelper.CreateSqlParametersAsync<object?>(null,
                [
                    new SqlParameter("@BE", be),
                    new SqlParameter("@t_type_IdQty", Table(idCollection))
                ]);
                var result = await _commonEntityService.ExecuteProcedureWithResult(TransactionScripts.UpdateWinningQuotationProcedure(), parameters.ToArray());
                return _responseHandler.ValidateFetchResults(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Every revision of the quotation as JSON; the cache pages and searches it.
        /// </summary>
        public async Task<string> GetQuotationHistory(int id, int be)
        {
            try
            {
                List<SqlParameter> parameters =
                [
                    new SqlParameter("@Id", id),
                    new SqlParameter("@BE", be),
                    new SqlParameter("@User", await _authenticationContext.GetUserId())
                ];
                // Goes through FetchJson like the summary, so no table throws and an empty one
                // yields a single null row.
                return await FetchJson(TransactionScripts.GetQuotationHistoryProcedure(), parameters);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public async Task<DataTable> GetNegotiationRemarks(DocType docType, int transid, int bE, DateTime? date)
        {
            try
            {
                List<SqlParameter> parameters =
                [
                    new SqlParameter("@DocType", (int)docType),
                    new SqlParameter("@TransId", transid),
                    new SqlParameter("@BE", bE),
                    new SqlParameter("@Date", date),
                    new SqlParameter("@User", await _authenticationContext.GetUserId())
                ];
                return await _commonEntityService.ExecuteAndFetchDataTable(TransactionScripts.GetNegotiationRemarksProcedure(), parameters.ToArray());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public Task<RepositoryResponse> ProccessPurchaseOrder(ProccessPORequest request) =>
            Upsert(TransactionScripts.ProccessPurchaseOrderProcedure(), request);

        public Task<RepositoryResponse> UpdatePurchaseOrder(PurchaseOrderRequest request) =>
            Upsert(TransactionScripts.UpdatePurchaseOrderProcedure(), request, ("@t_type_POBody", Table(request.Body)));

        public Task<RepositoryResponse> AmendmentPurchaseOrder(POAmendmentRequest request) =>
            Upsert(TransactionScripts.AmendmentPurchaseOrderProcedure(), request);

        public Task<RepositoryResponse> UpdatePurchaseInvoice(PurchaseInvoiceRequest request) =>
            Upsert(TransactionScripts.UpdatePurchaseInvoiceProcedure(), request, ("@t_type_PIAtc", Table(request.Attachments)));

        public Task<RepositoryResponse> InvoiceRequest(InvoiceRequest request) =>
            Upsert(TransactionScripts.InvoiceRequestProcedure(), request, ("@t_type_iId", Table(request.IdCollection)));

        /// <summary>
        /// The request's fields through the parameter helper (with @User, @OutId and @OutMsg), plus
        /// the table-valued parameters given.
        /// </summary>
        private async Task<RepositoryResponse> Upsert(string procedure, object request, params (string Name, DataTable? Table)[] tables)
        {
            try
            {
                // Each name and table pair becomes a SqlParameter, and a null table leaves that
                // parameter's Value null.
                List<SqlParameter> tableParameters = tables.Select(t => new SqlParameter(t.Name, t.Table)).ToList();
                // The helper builds parameters from the request's fields and merges in the table
                // parameters; the two true flags set it apart from the null-request calls above.
                var parameters = await _sqlParameterHelper.CreateSqlParametersAsync(request, tableParameters, true, true);
                var result = await _commonEntityService.ExecuteProcedureWithResult(procedure, parameters.ToArray());
                return _responseHandler.ValidateFetchResults(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// A list as a table-valued parameter; null when it is missing or empty.
        /// </summary>
        private static DataTable? Table<T>(List<T>? rows) => rows?.Count > 0 ? Utils.ToTableValuedParameter(rows) : null;

        /// <summary>
        /// A null table counts as not found; an empty one is padded with one all-null row so the JSON
        /// still carries the column names.
        /// </summary>
        private async Task<string> FetchJson(string procedure, List<SqlParameter> parameters)
        {
            DataTable? result = await _commonEntityService.FetchDataTableFromProcedure(procedure, parameters.ToArray());
            // A null table is reported as not found through an ArgumentException with that
            // message, which callers log and rethrow.
            if (result == null)
            {
                throw new ArgumentException("Record(s) Not Found");
            }
            if (result.Rows.Count == 0)
            {
                foreach (DataColumn column in result.Columns)
                {
                    // A column that disallows nulls would reject the blank row added next, so
                    // every column is opened to nulls first.
                    column.AllowDBNull = true;
                }
                // With no column defaults set, NewRow holds DBNull in every column, so a result
                // with columns Id and Name serializes as one object with Id and Name both null
                // instead of an empty array.
                result.Rows.Add(result.NewRow());
            }
            // Newtonsoft writes the table as an array with one object per row, keyed by column
            // name.
            return JsonConvert.SerializeObject(result);
        }
    }
}
