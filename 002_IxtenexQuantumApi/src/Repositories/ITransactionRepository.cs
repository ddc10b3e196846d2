/*
 * Data-access contract for the purchasing flow across document kinds. It covers document numbers,
 * summaries, details, lists, attachments, purchase requests, quotations with their authorization,
 * negotiation and comparison, purchase orders and invoices. Reads come back as data tables, data
 * sets or strings, and writes return repository responses.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Quantum.Api.Enums;

namespace Ixtenex.Quantum.Api.Repositories;

public interface ITransactionRepository
{
    /// <summary>
    /// GetDocNo takes the document kind as an int, while most other members use the DocType enum.
    /// </summary>
    Task<DataTable> GetDocNo(int docType, int transid, int bE, int type);
    /// <summary>
    /// The type filter is nullable, so a summary can be requested without it.
    /// </summary>
    Task<string> GetTransactionSummary(DocType docType, int be, int? type);
    Task<DataSet> GetTransactionDetails(int id, DocType docType, int be, int? revision);
    Task<DataTable> GetTransactionList(TransactionListRequest request);
    Task<RepositoryResponse> DeleteTransaction(DeleteTransactionRequest request);
    Task<DataTable> GetDocList(DocListRequest request);
    /// <summary>
    /// Attachment rows arrive as a separate list of table-type items next to the request.
    /// </summary>
    Task<RepositoryResponse> UpdateTransactionAttachments(TransactionAttachmentRequest request,
        List<AttachmentTableType> transactionAttachments);
    Task<RepositoryResponse> DeleteTransactionAttachments(DeleteTransactionAttachments deleteRequest);
    Task<RepositoryResponse> UpsertPurchaseRequest(PurchaseRequest request);
    Task<RepositoryResponse> UpsertQuotation(QuotationRequest request);
    Task<RepositoryResponse> AuthorizeQuotation(QuotationAuthorizeRequest request);
    Task<RepositoryResponse> NegotiateQuotation(QuotationNegotiationRequest request);
    Task<string> GetQuotationAnalysis(int headerId_PR, int be);
    /// <summary>
    /// Winning quotations are passed as one list of id and quantity rows together with the be
    /// value.
    /// </summary>
    Task<RepositoryResponse> UpdateWinningQuotation(int be, List<IdQuantityTableType> idCollection);
    Task<string> GetQuotationHistory(int id, int be);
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
