/*
 * Declares the asynchronous vendor operations: saving and approving vendors, checking a vendor
 * email, listing tags and vendors, and adding or removing transaction attachments.
 */
using System.Data;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.Models;

namespace Ixtenex.Quantum.Api.Services
{
    public interface IVendorService
    {
        Task<RepositoryResponse> UpsertVendor(VendorRequest request);

        Task<ProcedureResponse> CheckVendorEmail(VendorEmailCheckRequest request);

        Task<DataTable> GetDefaultTagList(TagListRequest tagListRequest);

        Task<DataTable> GetVendorApprovalPending(int be, string search);

        Task<DataTable> GetPRVendorList(PRVendorRequest request);

        Task<RepositoryResponse> VendorApprove(VendorApproveRequest request);

        /// <summary>
        /// Returns MultiFileUploadResults, unlike UploadUserFiles, and takes all of its input in
        /// one request object.
        /// </summary>
        Task<MultiFileUploadResults> UploadTransactionAttachments(TransactionAttachmentRequest request);

        Task<RepositoryResponse> DeleteTransactionAttachments(DeleteTransactionAttachments deleteRequest);
    }
}
