/*
 * Runs the report stored procedures and hands their results back for display. Each method turns a
 * report request object into SqlParameters through the parameter helper, first preparing a channel
 * id, a document type or nothing as extra parameters. It then gets the procedure name from
 * ReportScripts and fetches a DataSet through the common entity service. When at least one table
 * comes back, the DataSet goes through the ProcessReportData extension; otherwise the empty
 * DataSet itself is returned, which is why every method returns object. Failures are logged by
 * message and rethrown with their original stack.
 */
using Ixtenex.Service.Common.CommonService;
using Microsoft.Extensions.Logging;
using Ixtenex.Service.Common.CommonHandler;
using System.Data.SqlClient;
using System.Data;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Repositories.DataScripts;
using Ixtenex.Quantum.Api.Extensions;
using Ixtenex.Quantum.Api.Enums;

namespace Ixtenex.Quantum.Api.Repositories
{
    /// <summary>
    /// Like the transaction repository, it keeps only injected services in fields, and every call
    /// builds its own parameters.
    /// </summary>
    public class ReportRepository:IReportRepository
    {
        private readonly ICommonEntityService _commonEntityService;
        private readonly ILogger<ReportRepository> _logger;
        private readonly ISqlParameterHelper _sqlParameterHelper;
        private readonly IAuthenticationContext _authenticationContext;
        public ReportRepository(ICommonEntityService commonEntityService,
            ILogger<ReportRepository> logger, ISqlParameterHelper sqlParameterHelper, IAuthenticationContext authenticationContext) 
        {
            this._commonEntityService = commonEntityService;
            this._logger = logger;
            _sqlParameterHelper = sqlParameterHelper;
            _authenticationContext = authenticationContext;
        }
        /// <summary>
        /// Sends the caller's channel id with the report fields. The helper flags here are true and
        /// false, unlike the true and true used by the transaction upserts.
        /// </summary>
        public async Task<object> GetQuotationReport(QuotationReport report)
        {
            try
            {
                DataSet result = new();
                List<SqlParameter> parameters = new() {
                     new SqlParameter("@ChannelId", await _authenticationContext.GetChannelId())                  
                };

                // The prepared channel parameter is handed to the helper along with the report
                // object, and the helper's returned collection is what the procedure receives.
                var sqlParams = await _sqlParameterHelper.CreateSqlParametersAsync(report, parameters, true, false);

                result = await _commonEntityService.ExecuteAndFetchDataset(
                    ReportScripts.GetQuotationReportProcedure(), sqlParams.ToArray(), true);
                // The Tables.Count check decides the return shape. For example, a procedure that
                // returns no result sets yields the empty DataSet unchanged, while one returning
                // two tables has both go through ProcessReportData.
                return (result.Tables.Count > 0) ? result.ProcessReportData() : result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Same flow as GetQuotationReport, with channel id and helper flags unchanged; only the
        /// request type and procedure differ.
        /// </summary>
        public async Task<object> GetPurchaseOrderReport(PurchaseOrderReport report)
        {
            try
            {
                DataSet result = new();
                List<SqlParameter> parameters = new() {
                     new SqlParameter("@ChannelId", await _authenticationContext.GetChannelId())
                };

                var sqlParams = await _sqlParameterHelper.CreateSqlParametersAsync(report, parameters, true, false);

                result = await _commonEntityService.ExecuteAndFetchDataset(
                    ReportScripts.GetPurchaseOrderReportProcedure(), sqlParams.ToArray(), true);
                return (result.Tables.Count > 0) ? result.ProcessReportData() : result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Same flow as GetQuotationReport, differing only in the RFQReport request and its
        /// procedure.
        /// </summary>
        public async Task<object> GetRFQReport(RFQReport report)
        {
            try
            {
                DataSet result = new();
                List<SqlParameter> parameters = new() {
                     new SqlParameter("@ChannelId", await _authenticationContext.GetChannelId())
                };

                var sqlParams = await _sqlParameterHelper.CreateSqlParametersAsync(report, parameters, true, false);

                result = await _commonEntityService.ExecuteAndFetchDataset(
                    ReportScripts.GetRFQReportProcedure(), sqlParams.ToArray(), true);
                return (result.Tables.Count > 0) ? result.ProcessReportData() : result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Passes null instead of a parameter list, so no channel id is sent and the helper works
        /// from the report object alone.
        /// </summary>
        public async Task<object> GetPurchaseRequestReport(PurchaseRequestReport report)
        {
            try
            {
                DataSet result = new();
                var sqlParams = await _sqlParameterHelper.CreateSqlParametersAsync(report, null, true, false);
                result = await _commonEntityService.ExecuteAndFetchDataset(
                    ReportScripts.GetPurchaseRequestReportProcedure(), sqlParams.ToArray(), true);
                return (result.Tables.Count > 0) ? result.ProcessReportData() : result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Same channel-id flow as GetQuotationReport, with the vendor statement request and
        /// procedure.
        /// </summary>
        public async Task<object> GetVendorStatementReport(VendorStatementReport report)
        {
            try
            {
                DataSet result = new();
                List<SqlParameter> parameters = new() {
                     new SqlParameter("@ChannelId", await _authenticationContext.GetChannelId())
                };

                var sqlParams = await _sqlParameterHelper.CreateSqlParametersAsync(report, parameters, true, false);

                result = await _commonEntityService.ExecuteAndFetchDataset(
                    ReportScripts.GetVendorStatementReportProcedure(), sqlParams.ToArray(), true);
                return (result.Tables.Count > 0) ? result.ProcessReportData() : result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Same channel-id flow as GetQuotationReport, with the log report request and procedure.
        /// </summary>
        public async Task<object> GetLogReport(LogReport report)
        {
            try
            {
                DataSet result = new();
                List<SqlParameter> parameters = new() {
                     new SqlParameter("@ChannelId", await _authenticationContext.GetChannelId())
                };

                var sqlParams = await _sqlParameterHelper.CreateSqlParametersAsync(report, parameters, true, false);

                result = await _commonEntityService.ExecuteAndFetchDataset(
                    ReportScripts.GetLogReportProcedure(), sqlParams.ToArray(), true);
                return (result.Tables.Count > 0) ? result.ProcessReportData() : result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Takes the same PurchaseRequestReport type as GetPurchaseRequestReport and, like it,
        /// sends no channel id; only the procedure name differs, so both can be called with the
        /// same request object.
        /// </summary>
        public async Task<object> GetPurchaseRequestPostingReport(PurchaseRequestReport report)
        {
            try
            {
                DataSet result = new();
                var sqlParams = await _sqlParameterHelper.CreateSqlParametersAsync(report, null, true, false);
                result = await _commonEntityService.ExecuteAndFetchDataset(
                    ReportScripts.GetPurchaseRequestPostingReportProcedure(), sqlParams.ToArray(), true);
                return (result.Tables.Count > 0) ? result.ProcessReportData() : result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Sends the document type in place of the channel id that most report methods add.
        /// </summary>
        public async Task<object> GetUnpostedReport(UnpostedReport report)
        {
            try
            {
                DataSet result = new();
                // The enum is cast to int so the procedure receives its numeric value, not its
                // name; report, which still carries DocType, is handed to the helper as well.
                List<SqlParameter> parameters = new() {
                    new SqlParameter("@DocType", (int)report.DocType)
                };
                var sqlParams = await _sqlParameterHelper.CreateSqlParametersAsync(report, parameters, true, false);
                result = await _commonEntityService.ExecuteAndFetchDataset(
                    ReportScripts.GetUnpostedReportProcedure(), sqlParams.ToArray(), true);
                // Same empty-set check as the other reports: no tables means the empty DataSet is
                // returned as is.
                return (result.Tables.Count > 0) ? result.ProcessReportData() : result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

    }
}
