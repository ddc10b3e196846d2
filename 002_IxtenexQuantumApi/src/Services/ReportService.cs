using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Repositories;

namespace Ixtenex.Quantum.Api.Services
{
    /// <summary>
    /// Report lookups go straight to the repository. Each method returns the repository result
    /// unchanged, typed as object.
    /// </summary>
    public class ReportService : IReportService
    {
        private readonly IReportRepository _reportRepository;

        public ReportService(IReportRepository reportRepository)
        {
            _reportRepository = reportRepository;
        }

        public async Task<object> GetQuotationReport(QuotationReport report)
        {
            var result = await _reportRepository.GetQuotationReport(report);
            return result;
        }

        public async Task<object> GetPurchaseOrderReport(PurchaseOrderReport report)
        {
            var result = await _reportRepository.GetPurchaseOrderReport(report);
            return result;
        }

        public async Task<object> GetRFQReport(RFQReport report)
        {
            var result = await _reportRepository.GetRFQReport(report);
            return result;
        }
        public async Task<object> GetPurchaseRequestReport(PurchaseRequestReport report)
        {
            var result = await _reportRepository.GetPurchaseRequestReport(report);
            return result;
        }
        public async Task<object> GetVendorStatementReport(VendorStatementReport report)
        {
            var result = await _reportRepository.GetVendorStatementReport(report);
            return result;
        }
        public async Task<object> GetLogReport(LogReport report)
        {
            var result = await _reportRepository.GetLogReport(report);
            return result;
        }
        /// <summary>
        /// This takes the same request type as GetPurchaseRequestReport but calls a separate
        /// repository method for posting data.
        /// </summary>
        public async Task<object> GetPurchaseRequestPostingReport(PurchaseRequestReport report)
        {
            var result = await _reportRepository.GetPurchaseRequestPostingReport(report);
            return result;
        }
        public async Task<object> GetUnpostedReport(UnpostedReport report)
        {
            var result = await _reportRepository.GetUnpostedReport(report);
            return result;
        }
    }
}
