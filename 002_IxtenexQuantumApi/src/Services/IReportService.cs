/*
 * Service contract for reports, matching the report repository member for member. Each method
 * takes a report model and returns dynamic, including the posting report built on the purchase
 * request model.
 */
using System.Threading.Tasks;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Service.Common.ApiResponse;

namespace Ixtenex.Quantum.Api.Services;

public interface IReportService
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
