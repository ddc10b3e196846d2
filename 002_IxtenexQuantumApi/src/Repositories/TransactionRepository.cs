using System.Data;
using Ixtenex.Quantum.Api.Enums;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Service.Common.ApiResponse;

namespace Ixtenex.Quantum.Api.Repositories;

/// <summary>
/// Data access of the purchase-request, quotation, order and invoice flow. Not written yet: every
/// method throws NotImplementedException.
/// </summary>
public class TransactionRepository : ITransactionRepository
{
    public Task<DataTable> GetDocNo(int docType, int transid, int bE, int type) => throw new NotImplementedException();
    public Task<string> GetTransactionSummary(DocType docType, int be, int? type) => throw new NotImplementedException();
    public Task<DataSet> GetTransactionDetails(int id, DocType docType, int be, int? revision) => throw new NotImplementedException();
    public Task<DataTable> GetTransactionList(TransactionListRequest request) => throw new NotImplementedException();
    public Task<RepositoryResponse> DeleteTransaction(DeleteTransactionRequest request) => throw new NotImplementedException();
    public Task<DataTable> GetDocList(DocListRequest request) => throw new NotImplementedException();
    public Task<RepositoryResponse> UpdateTransactionAttachments(TransactionAttachmentRequest request, List<AttachmentTableType> transactionAttachments) => throw new NotImplementedException();
    public Task<RepositoryResponse> DeleteTransactionAttachments(DeleteTransactionAttachments deleteRequest) => throw new NotImplementedException();
    public Task<RepositoryResponse> UpsertPurchaseRequest(PurchaseRequest request) => throw new NotImplementedException();
    public Task<RepositoryResponse> UpsertQuotation(QuotationRequest request) => throw new NotImplementedException();
    public Task<RepositoryResponse> AuthorizeQuotation(QuotationAuthorizeRequest request) => throw new NotImplementedException();
    public Task<RepositoryResponse> NegotiateQuotation(QuotationNegotiationRequest request) => throw new NotImplementedException();
    public Task<string> GetQuotationAnalysis(int headerId_PR, int be) => throw new NotImplementedException();
    public Task<RepositoryResponse> UpdateWinningQuotation(int be, List<IdQuantityTableType> idCollection) => throw new NotImplementedException();
    public Task<string> GetQuotationHistory(int id, int be) => throw new NotImplementedException();
    public Task<DataTable> GetNegotiationRemarks(DocType docType, int transid, int bE, DateTime? date) => throw new NotImplementedException();
    public Task<RepositoryResponse> ProccessPurchaseOrder(ProccessPORequest request) => throw new NotImplementedException();
    public Task<RepositoryResponse> UpdatePurchaseOrder(PurchaseOrderRequest request) => throw new NotImplementedException();
    public Task<RepositoryResponse> AmendmentPurchaseOrder(POAmendmentRequest request) => throw new NotImplementedException();
    public Task<RepositoryResponse> UpdatePurchaseInvoice(PurchaseInvoiceRequest request) => throw new NotImplementedException();
    public Task<RepositoryResponse> InvoiceRequest(InvoiceRequest request) => throw new NotImplementedException();
}
