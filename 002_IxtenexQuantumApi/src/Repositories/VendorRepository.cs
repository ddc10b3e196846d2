/*
 * Runs vendor-related stored procedures: vendor upsert with bank and attachment rows, email check,
 * default tag lists, pending vendor approvals, the vendor list for a purchase request, vendor
 * approval, and transaction attachment update and delete. Each method builds SqlParameter objects,
 * takes the procedure name from VendorScripts or TransactionScripts, and runs it through one of
 * two entity services. Upsert, approve and attachment calls pass the result through
 * ValidateFetchResults to get a RepositoryResponse. The email check returns the raw
 * ProcedureResponse, and the list calls return a DataTable. Every method logs the exception
 * message and rethrows.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Repositories.DataScripts;
using Ixtenex.Service.Common;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.CommonHandler;
using Ixtenex.Service.Common.CommonService;
using Ixtenex.Service.Common.UtilityManager;
using System.Data;
using System.Data.SqlClient;

namespace Ixtenex.Quantum.Api.Repositories
{
    /// <summary>
    /// Holds no state beyond its injected services, which are set once in the constructor and never
    /// reassigned.
    /// </summary>
    public class VendorRepository : IVendorRepository
    {
        /// <summary>
        /// Used only by GetVendorApprovalPending, GetPRVendorList and VendorApprove; every other
        /// method goes through _defaultEntityService.
        /// </summary>
        private readonly ICommonEntityService _commonEntityService;
        private readonly ILogger<VendorRepository> _logger;
        private readonly IAuthenticationContext _authenticationContext;
        private readonly IRepositoryResponseHandler _responseHandler;
        /// <summary>
        /// Builds UpsertVendor's parameters from the request object plus the extra table parameters
        /// passed to it.
        /// </summary>
        private readonly ISqlParameterHelper _sqlParameterHelper;
        private readonly IDefaultEntityService _defaultEntityService;

        public VendorRepository(
            ICommonEntityService commonEntityService,
            ILogger<VendorRepository> logger,
            IAuthenticationContext authenticationContext,
            IRepositoryResponseHandler responseHandler,
            ISqlParameterHelper sqlParameterHelper,
            IDefaultEntityService defaultEntityService)
        {
            _commonEntityService = commonEntityService;
            _logger = logger;
            _authenticationContext = authenticationContext;
            _responseHandler = responseHandler;
            _sqlParameterHelper = sqlParameterHelper;
            _defaultEntityService = defaultEntityService;
        }

        /// <summary>
        /// Saves a vendor header together with its bank rows and attachments in a single procedure
        /// call.
        /// </summary>
        public async Task<RepositoryResponse> UpsertVendor(VendorRequest request)
        {
            try
            {
                // A null Body makes Count a null int?, and null > 0 is false, so a null list and
                // an empty list both give a null parameter value; ToTableValuedParameter runs only
                // when there is at least one row.
                var ty_Vendor_Bank = request.Body?.Count > 0
       ? Utils.ToTableValuedParameter(request.Body)
       : null;

                var ty_Vendor_Atc = request.Attachments?.Count > 0
                    ? Utils.ToTableValuedParameter(request.Attachments)
                    : null;

                // Both table parameters go to the helper so that it can send them along with the
                // parameters it builds from the request.
                List<SqlParameter> additionalTableParameters = new()
                {
                   new SqlParameter("@ty_Vendor_Bank", ty_Vendor_Bank),
                   new SqlParameter("@ty_Vendor_Atc", ty_Vendor_Atc)
                };

                List<SqlParameter> sqlParameterHeader =await _sqlParameterHelper.CreateSqlParametersAsync(request, additionalTableParameters);
                var upsertHeader = await _defaultEntityService.ExecuteProcedureWithResult(VendorScripts.UpsertVendorProcedure(), sqlParameterHeader.ToArray());
                // The procedure result is turned into the RepositoryResponse that the caller
                // receives.
                return _responseHandler.ValidateFetchResults(upsertHeader);
            }
            catch (Exception ex)
            {
                // Only the message is logged, not the stack trace; the bare throw rethrows the
                // original exception with its stack intact.
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns the procedure's ProcedureResponse directly, without passing it through
        /// ValidateFetchResults.
        /// </summary>
        public async Task<ProcedureResponse> CheckVendorEmail(VendorEmailCheckRequest request)
        {
            try
            {
                // Unlike the BigInt output id in the other calls, @OutId is a Bit here; @OutMsg
                // holds up to 500 characters.
                List<SqlParameter> parameters =
                [
                    new SqlParameter("@Email", request.Email),
                    new SqlParameter("@BE", request.BE),
                    new SqlParameter("@Type", request.Type),
                    new SqlParameter("@OutId", SqlDbType.Bit) { Direction = ParameterDirection.Output },
                    new SqlParameter("@OutMsg", SqlDbType.NVarChar,500) { Direction = ParameterDirection.Output }
                ];

                return await _defaultEntityService.ExecuteProcedureWithResult(VendorScripts.CheckVendorEmailProcedure(), parameters.ToArray());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public async Task<DataTable> GetDefaultTagList(TagListRequest tagListRequest)
        {
            try
            {
                DataTable res = new DataTable();
                int Uid = await _authenticationContext.GetUserId();
                // LanguageId is sent under the name @Language.
                List<SqlParameter> parameters = new List<SqlParameter>
                {
                    new SqlParameter("@Search", tagListRequest.Search),
                    new SqlParameter("@TagId", tagListRequest.TagId),
                    new SqlParameter("@BE", tagListRequest.BE),
                    new SqlParameter("@Type", tagListRequest.Type),
                    new SqlParameter("@Language", tagListRequest.LanguageId)
                };
                // The procedure name depends on TagId: GetDefaultTagListProcedure throws
                // ArgumentException for any id other than 8, before any database call, and the
                // catch below logs and rethrows it.
                res = await _defaultEntityService.ExecuteAndFetchDataTable(VendorScripts.GetDefaultTagListProcedure(tagListRequest.TagId), parameters.ToArray());
                return res;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }

        }

        /// <summary>
        /// Sends the search text, BE and the current user id to the approval-pending procedure, and
        /// returns its rows.
        /// </summary>
        public async Task<DataTable> GetVendorApprovalPending(int be, string search)
        {
            try
            {
                DataTable data = new DataTable();
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(new SqlParameter("@Search", search));
                parameters.Add(new SqlParameter("@BE", be));
                parameters.Add(new SqlParameter("@User", await _authenticationContext.GetUserId()));
                data = await _commonEntityService.ExecuteAndFetchDataTable(VendorScripts.GetVendorApprovalPendingProcedure(), parameters.ToArray());
                return data;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Sends the search text, the PR header id from HeaderId_PR, BE and the current user id,
        /// and returns the rows of the vendor list.
        /// </summary>
        public async Task<DataTable> GetPRVendorList(PRVendorRequest request)
        {
            try
            {
                DataTable data = new DataTable();
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(new SqlParameter("@Search", request.Search));
                parameters.Add(new SqlParameter("@HeaderId_PR", request.HeaderId_PR));
                parameters.Add(new SqlParameter("@BE", request.BE));
                parameters.Add(new SqlParameter("@User", await _authenticationContext.GetUserId()));
                data = await _commonEntityService.ExecuteAndFetchDataTable(VendorScripts.GetPRVendorListProcedure(), parameters.ToArray());
                return data;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public async Task<RepositoryResponse> VendorApprove(VendorApproveRequest request, string password)
        {
            try
            {
                List<SqlParameter> parameters =
                [
                    new SqlParameter("@Id", request.Id),
                    new SqlParameter("@BE", request.BE),
                    new SqlParameter("@Remarks", request.Remarks),
                    new SqlParameter("@Status", request.Status),
                    new SqlParameter("@Password", password),
                    new SqlParameter("@User", await _authenticationContext.GetUserId()),
                    new SqlParameter("@OutId", SqlDbType.BigInt) { Direction = ParameterDirection.Output },
                    new SqlParameter("@OutMsg", SqlDbType.NVarChar,500) { Direction = ParameterDirection.Output }
                ];
                var result = await _commonEntityService.ExecuteProcedureWithResult(VendorScripts.VendorApproveProcedure(), parameters.ToArray());
                return _responseHandler.ValidateFetchResults(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Sends a transaction's attachment rows to the shared attachment procedure; DocType is
        /// cast to int, so the procedure receives the numeric enum value.
        /// </summary>
        public async Task<RepositoryResponse> UpdateTransactionAttachments(TransactionAttachmentRequest request, List<AttachmentTableType> transactionAttachments)
        {
            try
            {
                int user = await _authenticationContext.GetUserId();
                // The same rule as in UpsertVendor applies: a null or empty attachment list sends
                // a null @t_type_Atc.
                var ty_Trans_Atc = transactionAttachments?.Count > 0
                    ? Utils.ToTableValuedParameter(transactionAttachments)
                    : null;
           
                List<SqlParameter> parameters =
                [
                    new SqlParameter("@TransId", request.TransId),
                    new SqlParameter("@DocType", (int)request.DocType),
                    new SqlParameter("@User", user),
                    new SqlParameter("@BE", request.BE),
                    new SqlParameter("@t_type_Atc", ty_Trans_Atc),
                    new SqlParameter("@OutId", SqlDbType.BigInt) { Direction = ParameterDirection.Output },
                    new SqlParameter("@OutMsg", SqlDbType.NVarChar,500) { Direction = ParameterDirection.Output }
                ];
                var result = await _defaultEntityService.ExecuteProcedureWithResult(TransactionScripts.TransactionAttachmentProcedure(), parameters.ToArray());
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
                int user = await _authenticationContext.GetUserId();
                List<SqlParameter> parameters =
                [
                    new SqlParameter("@TransId", deleteRequest.TransId),
                    new SqlParameter("@TransdtId", deleteRequest.TransdtId),
                    new SqlParameter("@SLNo", deleteRequest.SlNo),
                    new SqlParameter("@DocType", (int)deleteRequest.DocType),
                    new SqlParameter("@User", user),
                    new SqlParameter("@BE", deleteRequest.BE),
                    new SqlParameter("@Type", deleteRequest.Type),
                    new SqlParameter("@OutId", SqlDbType.BigInt) { Direction = ParameterDirection.Output },
                    new SqlParameter("@OutMsg", SqlDbType.NVarChar,500) { Direction = ParameterDirection.Output }
                ];
                // The result is validated in the same way as the update call, so both attachment
                // methods return a RepositoryResponse of the same shape.
                var result = await _defaultEntityService.ExecuteProcedureWithResult(TransactionScripts.DeleteTransactionAttachmentsProcedure(), parameters.ToArray());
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
