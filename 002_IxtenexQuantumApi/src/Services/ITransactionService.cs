/*
 * Service contract for the purchasing flow, largely mirroring the transaction repository.
 * Summaries and quotation history take request models and return dynamic, where the repository
 * takes separate arguments and returns strings. Attachments are uploaded through a member that
 * takes only the request and returns a multi-file upload result, while the repository's update
 * takes the request plus a list of attachment rows.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Quantum.Api.Enums;
using Ixtenex.Service.Common.Models;

namespace Ixtenex.Quantum.Api.Services;

public interface ITransactionService
{
    /// <summary>
    /// GetDocNo keeps the repository's int document kind.
    /// </summary>
    Task<DataTable> GetDocNo(int docType, int transid, int bE, int type);
    Task<dynamic> GetTransactionSummary(SummaryRequest summaryRequest);
    /// <summary>
    /// Revision is nullable, so details can be requested without a revision number.
    /// </summary>
    Task<DataSet> GetTransactionDetails(int id, DocType docType, int be,int? revision);
    Task<DataTable> GetTransactionList(TransactionListRequest request);
    Task<RepositoryResponse> DeleteTransaction(DeleteTransactionRequest request);
    Task<DataTable> GetDocList(DocListRequest request);
    Task<MultiFileUploadResults> UploadTransactionAttachments(TransactionAttachmentRequest request);
    Task<RepositoryResponse> DeleteTransactionAttachments(DeleteTransactionAttachments deleteRequest);
    Task<RepositoryResponse> UpsertPurchaseRequest(PurchaseRequest request);
    Task<RepositoryResponse> UpsertQuotation(QuotationRequest request);
    Task<RepositoryResponse> AuthorizeQuotation(QuotationAuthorizeRequest request);
    Task<RepositoryResponse> NegotiateQuotation(QuotationNegotiationRequest request);
    /// <summary>
    /// Quotation analysis and winning quotation updates keep the repository's signatures unchanged.
    /// </summary>
    Task<string> GetQuotationAnalysis(int headerId_PR, int be);
    Task<RepositoryResponse> UpdateWinningQuotation(int be, List<IdQuantityTableType> idCollection);
    Task<dynamic> GetQuotationHistory(QuotationHistoryRequest summaryRequest);
    /// <summary>
    /// The date is nullable, so remarks can be requested without one.
    /// </summary>
    Task<DataTable> GetNegotiationRemarks(DocType docType, int transid, int bE, DateTime? date);
    Task<RepositoryResponse> ProccessPurchaseOrder(ProccessPORequest request);
    Task<RepositoryResponse> UpdatePurchaseOrder(PurchaseOrderRequest request);
    Task<RepositoryResponse> AmendmentPurchaseOrder(POAmendmentRequest request);
    Task<RepositoryResponse> UpdatePurchaseInvoice(PurchaseInvoiceRequest request);
    Task<RepositoryResponse> InvoiceRequest(InvoiceRequest request);
}
