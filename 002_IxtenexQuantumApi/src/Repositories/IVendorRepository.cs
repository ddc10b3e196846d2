/*
 * Data-access contract for vendors: upsert, email check, default tags, pending approvals, vendor
 * lists for purchase requests, approval and vendor attachments.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Models.Response;
using Ixtenex.Service.Common.ApiResponse;

namespace Ixtenex.Quantum.Api.Repositories;
public interface IVendorRepository
{
    Task<RepositoryResponse> UpsertVendor(VendorRequest request);
    Task<ProcedureResponse> CheckVendorEmail(VendorEmailCheckRequest request);
    Task<DataTable> GetDefaultTagList(TagListRequest tagListRequest);
    Task<DataTable> GetVendorApprovalPending(int be, string search);
    Task<DataTable> GetPRVendorList(PRVendorRequest request);
    /// <summary>
    /// VendorApprove takes a password separately from the request.
    /// </summary>
    Task<RepositoryResponse> VendorApprove(VendorApproveRequest request, string password);
    /// <summary>
    /// The attachment members have the same names and signatures as those on the transaction
    /// repository.
    /// </summary>
    Task<RepositoryResponse> UpdateTransactionAttachments(TransactionAttachmentRequest request,
    List<AttachmentTableType> transactionAttachments);
    Task<RepositoryResponse> DeleteTransactionAttachments(DeleteTransactionAttachments deleteRequest);
}
