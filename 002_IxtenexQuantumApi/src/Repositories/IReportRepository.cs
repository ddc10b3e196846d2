/*
 * Data-access contract for reports. Each method takes its own report request model and returns
 * dynamic, so callers get no compile-time check on the shape of the result. The purchase request
 * posting report reuses the purchase request report model.
 */
using System.Threading.Tasks;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Service.Common.ApiResponse;

namespace Ixtenex.Quantum.Api.Repositories;

public interface IReportRepository
{
    Task<dynamic> GetQuotationReport(QuotationReport report);
    Task<dynamic> GetPurchaseOrderReport(PurchaseOrderReport report);
    Task<dynamic> GetRFQReport(RFQReport report);
    Task<dynamic> GetPurchaseRequestReport(PurchaseRequestReport report);
    Task<dynamic> GetVendorStatementReport(VendorStatementReport report);
    Task<dynamic> GetLogReport(LogReport report);
    Task<dynamic> GetPurchaseRequestPostingReport(PurchaseRequestReport report);
    Task<dynamic> GetUnpostedReport(UnpostedReport report);
}
