/*
 * Thin report service in which each method hands its report request to IReportRepository and
 * returns the awaited result as an untyped object. It adds no filtering, caching or validation of
 * its own.
 */
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Repositories;

namespace Ixtenex.Quantum.Api.Services
{
    public class ReportService : IReportService
    {
        private readonly IReportRepository _reportRepository;

        public ReportService(IReportRepository reportRepository)
        {
            _reportRepository = reportRepository;
        }

        /// <summary>
        /// The object result is whatever the repository returns, so callers must know its concrete
        /// shape.
        /// </summary>
        public async Task<object> GetQuotationReport(QuotationReport report)
        {
            return await _reportRepository.GetQuotationReport(report);
        }

        public async Task<object> GetPurchaseOrderReport(PurchaseOrderReport report)
        {
            return await _reportRepository.GetPurchaseOrderReport(report);
        }

        public async Task<object> GetRFQReport(RFQReport report)
        {
            return await _reportRepository.GetRFQReport(report);
        }
        public async Task<object> GetPurchaseRequestReport(PurchaseRequestReport report)
        {
            return await _reportRepository.GetPurchaseRequestReport(report);
        }
        public async Task<object> GetVendorStatementReport(VendorStatementReport report)
        {
            return await _reportRepository.GetVendorStatementReport(report);
        }
        public async Task<object> GetLogReport(LogReport report)
        {
            return await _reportRepository.GetLogReport(report);
        }
        /// <summary>
        /// The posting report takes the same PurchaseRequestReport request type as
        /// GetPurchaseRequestReport but calls a separate repository method.
        /// </summary>
        public async Task<object> GetPurchaseRequestPostingReport(PurchaseRequestReport report)
        {
            return await _reportRepository.GetPurchaseRequestPostingReport(report);
        }
        public async Task<object> GetUnpostedReport(UnpostedReport report)
        {
            return await _reportRepository.GetUnpostedReport(report);
        }
    }
}
