using System.Data;
using AutoMapper;
using Microsoft.Extensions.Options;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Repositories;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.CommonService;
using Ixtenex.Service.Common.Enums;
using Ixtenex.Service.Common.Models;
using Ixtenex.Service.Common.UtilityManager;

namespace Ixtenex.Quantum.Api.Services
{
    /// <summary>
    /// Service class that handles vendor-related operations such as registration, approval, and document uploads.
    /// Implements the IVendorService interface.
    /// </summary>
    /// <param name="vendorRepository">Repository instance for vendor operations.</param>
    /// <param name="emailService">Service for sending notification emails.</param>
    /// <param name="fileService">Service for handling file operations (upload, delete).</param>
    /// <param name="mapper">AutoMapper instance for object mapping.</param>
    /// <param name="documentSettings">Configuration settings for document storage paths.</param>
    public class VendorService(IVendorRepository vendorRepository, IEmailService emailService, IFileService fileService, IMapper mapper, IOptions<DocumentSettings> documentSettings) : IVendorService
    {
        /// <summary>
        /// Repository responsible for vendor data persistence.
        /// </summary>
        private readonly IVendorRepository _vendorRepository = vendorRepository;

        /// <summary>
        /// Service that sends emails based on data results.
        /// </summary>
        private readonly IEmailService _emailService = emailService;

        /// <summary>
        /// Service that handles file operations such as upload and deletion.
        /// </summary>
        private readonly IFileService _fileService = fileService;

        /// <summary>
        /// Mapper used for object-to-object mapping (e.g., from MultiFileUploadResponse to MultiFileUploadDetails).
        /// </summary>
        private readonly IMapper _mapper = mapper;

        /// <summary>
        /// Holds document storage paths from configuration.
        /// </summary>
        private readonly DocumentSettings _documentSettings = documentSettings.Value;

        /// <summary>
        /// Registers a new vendor or updates existing vendor data along with sending notification email.
        /// </summary>
        /// <param name="request">Vendor request payload containing details.</param>
        /// <returns>A RepositoryResponse object with save status and status message.</returns>
        public async Task<RepositoryResponse> UpsertVendor(VendorRequest request)
        {
            var result = await _vendorRepository.UpsertVendor(request);

            // A null Data means there is no email to send, and the repository result is returned
            // as is.
            if (result.Data == null)
            {
                return result;
            }

            var (repoResponse, isEmailSent) = await _emailService.EmailContent(result);

            // If sending fails, the email service's response is returned, although the vendor is
            // already saved.
            return isEmailSent ? result : repoResponse;
        }

        /// <summary>
        /// Checks if the provided vendor email address is valid.
        /// </summary>
        /// <param name="request">Vendor email check request data.</param>
        /// <returns>A ProcedureResponse indicating success or failure.</returns>
        public async Task<ProcedureResponse> CheckVendorEmail(VendorEmailCheckRequest request)
        {
            return await _vendorRepository.CheckVendorEmail(request);
        }

        /// <summary>
        /// Retrieves default tag values for a vendor based on request.
        /// </summary>
        /// <param name="tagListRequest">Tag list request data.</param>
        /// <returns>A DataTable containing default tag information.</returns>
        public async Task<DataTable> GetDefaultTagList(TagListRequest tagListRequest)
        {
            return await _vendorRepository.GetDefaultTagList(tagListRequest);
        }

        /// <summary>
        /// Fetches the list of vendors who are pending approval.
        /// </summary>
        /// <param name="be">Business entity of the vendor records.</param>
        /// <param name="search"> Search filter for user name.</param>
        /// <returns>A DataTable containing vendors awaiting approval.</returns>
        public async Task<DataTable> GetVendorApprovalPending(int be, string search)
        {
            return await _vendorRepository.GetVendorApprovalPending(be, search);
        }

        /// <summary>
        /// Fetches the list of vendors linked with purchase requests.
        /// </summary>
        /// <param name="request">Parameters for fetching vendors based on type and transaction.</param>
        /// <returns>A DataTable containing vendors linked with purchase requests.</returns>
        public async Task<DataTable> GetPRVendorList(PRVendorRequest request)
        {
            return await _vendorRepository.GetPRVendorList(request);
        }

        /// <summary>
        /// Processes vendor approval or rejection by calling the repository and optionally sends an email if vendor is approved.
        /// Generates a random password for approved vendors and encrypts it.
        /// </summary>
        /// <param name="request">Vendor approval request data containing status and user ID.</param>
        /// <returns>A RepositoryResponse object containing approval status and message.</returns>
        public async Task<RepositoryResponse> VendorApprove(VendorApproveRequest request)
        {
            // A password is generated only for Status 1. Other statuses pass an empty encrypted
            // value to the repository.
            var generatedPassword = request.Status == 1 ? PasswordHelper.GeneratePassword(8, false) : string.Empty;
            var encrypted = string.IsNullOrEmpty(generatedPassword) ? string.Empty : PasswordHelper.Encrypt(generatedPassword, true);

            // The repository receives only the encrypted form. The plain password exists only in
            // this method, for the email body.
            var result = await _vendorRepository.VendorApprove(request, encrypted);

            if (result.Data == null)
            {
                return result;
            }

            // This expects the repository to return a DataTable in Data.
            var dataTable = result.Data as DataTable;

            if (dataTable!.Rows.Count > 0 && request.Status == 1)
            {
                DataRow dataRow = dataTable.Rows[0];
                // The EmailContent column carries the login name in. It must be read before the
                // line below overwrites it with the HTML body.
                var loginName = dataRow["EmailContent"]?.ToString();

                // Only the first row is rewritten. The body embeds the login name, the plain
                // generated password and request.LoginLink as the button target.
                dataRow["EmailContent"] = $"<p>Your account has been approved. Below are your login credentials:</p>    \r\n                    <p>\r\n                      <strong>Loginname:</strong> {loginName} <br/>\r\n                      <strong>Password:</strong> {generatedPassword}\r\n                    </p>    \r\n                    <p>\r\n                      Please log in and update your password.\r\n                    </p>\r\n                    <p>\r\n                    <div style='text-align: center;'>\r\n                        <a href='{request.LoginLink}' \r\n                       style='display:inline-block;padding:10px 20px;background-color:#3F51B5;color:white;text-decoration:none;border-radius:4px;'>\r\n                        Login Now\r\n                        </a>\r\n                    </div>\r\n                    </p>";
            }

            // Statuses other than 1 still send email, using the content the repository supplied.
            var (repoResponse, isEmailSent) = await _emailService.EmailContent(result);

            return isEmailSent ? result : repoResponse;
        }

        /// <summary>
        /// Uploads multiple transaction attachment files and associates them with a given transaction.
        /// </summary>
        /// <param name="request">Request object containing list of files and transaction reference info.</param>
        /// <returns>A MultiFileUploadResults containing upload status and uploaded file details.</returns>
        public async Task<MultiFileUploadResults> UploadTransactionAttachments(TransactionAttachmentRequest request)
        {
            // Attachments go under UserFilePath plus the DocType text, for example "files/5", with
            // no tenant segment.
            var fullPath = Path.Combine(_documentSettings.UserFilePath!, $"{request.DocType}");

            // With no attachments the result is an empty list. All() is true for an empty
            // sequence, so the check below returns Failed without calling the repository.
            List<TransactionUploadResponse>? uploadResult = request.AttachmentsRequest.Count != 0 ? await _fileService.UploadTransactionAttachments(request.AttachmentsRequest, fullPath) : [];

            // Returning here means no row is written and every entry in the result is a failure.
            if (IsFullyFailed(uploadResult!))
            {
                return new MultiFileUploadResults
                {
                    ErrorType = ErrorType.Failed,
                    Message = "Uploading File(s) Failed",
                    Result = _mapper.Map<List<MultiFileUploadDetails>>(uploadResult)
                };
            }

            List<MultiFileUploadDetails> fileUploadDetails = [];

            var isPartiallyUploaded = IsPartiallyUploaded(uploadResult!);

            if (isPartiallyUploaded)
            {
                // Failed entries come first, and the repository response is appended after them.
                fileUploadDetails.AddRange(_mapper.Map<List<MultiFileUploadDetails>>(uploadResult!.Where(x => x.ErrorType == ErrorType.Failed)));
            }

            // Successes are chosen by non-null Data, not by ErrorType.
            var successUploads = _mapper.Map<List<AttachmentTableType>>(uploadResult!.Where(x => x.Data != null));

            var response = await _vendorRepository.UpdateTransactionAttachments(request, successUploads);

            fileUploadDetails.Add(_mapper.Map<MultiFileUploadDetails>(response));

            return new MultiFileUploadResults
            {
                ErrorType = isPartiallyUploaded && response.ErrorType == ErrorType.Success ? ErrorType.Duplicate : response.ErrorType,
                Message = PopulateMessage(isPartiallyUploaded, response.ErrorType!, response.OutputMessage!),
                Result = response.ErrorType == ErrorType.Success ? fileUploadDetails : null
            };
        }

        /// <summary>
        /// Checks whether all uploaded files failed.
        /// </summary>
        /// <param name="uploadFileResult">List of upload responses.</param>
        /// <returns>True if all files failed; otherwise false.</returns>
        private static bool IsFullyFailed(IEnumerable<MultiFileUploadResponse> uploadFileResult)
        {
            // This returns true for an empty sequence.
            return uploadFileResult.All(x => x.ErrorType == ErrorType.Failed);
        }

        /// <summary>
        /// Checks whether at least one file failed during upload.
        /// </summary>
        /// <param name="uploadFileResult">List of upload responses.</param>
        /// <returns>True if any file failed; otherwise false.</returns>
        private static bool IsPartiallyUploaded(IEnumerable<MultiFileUploadResponse> uploadFileResult)
        {
            return uploadFileResult.Any(x => x.ErrorType == ErrorType.Failed);
        }

        /// <summary>
        /// Generates a message based on the partial upload status, error type, and output message.
        /// </summary>
        /// <param name="isPartiallyUploaded">Flag indicating whether any file upload failed.</param>
        /// <param name="errorType">The overall error type of the upload response.</param>
        /// <param name="outputMessage">The output message from the upload response.</param>
        /// <returns>A user-friendly message summarizing the upload status.</returns>
        private static string PopulateMessage(bool isPartiallyUploaded, ErrorType errorType, string outputMessage)
        {
            // The fixed text is used only for a partial upload whose update succeeded. Otherwise
            // the repository message is returned.
            return isPartiallyUploaded && errorType == ErrorType.Success ? "Some files Updated." : outputMessage;
        }

        /// <summary>
        /// Deletes the specified transaction attachment and removes the file from storage.
        /// </summary>
        /// <param name="deleteRequest">The request containing the attachment ID and file name to delete.</param>
        /// <returns>A RepositoryResponse indicating the outcome of the deletion operation.</returns>
        public async Task<RepositoryResponse> DeleteTransactionAttachments(DeleteTransactionAttachments deleteRequest)
        {
            var response = await _vendorRepository.DeleteTransactionAttachments(deleteRequest);

            // The database record is removed first. File removal is attempted only if that
            // succeeded and a file name was given.
            if (response.ErrorType == ErrorType.Success && !string.IsNullOrEmpty(deleteRequest.FileName))
            {
                var fullPath = Path.Combine(_documentSettings.UserFilePath!, $"{deleteRequest.DocType}");

                // The first check tests the DocType folder against the base path, and the second
                // tests the file name against that folder. The file is deleted only if both pass.
                if (IsInFolder(_documentSettings.UserFilePath!, fullPath) && IsInFolder(fullPath, deleteRequest.FileName))
                {
                    await _fileService.DeleteFile(fullPath, deleteRequest.FileName);
                }
            }

            return response;
        }

        /// <summary>
        /// Determines whether the given name resolves to a location inside the given folder.
        /// </summary>
        /// <param name="folder">Folder the entry is expected to be in.</param>
        /// <param name="name">Name or path of the entry.</param>
        /// <returns>True if the entry lies inside the folder; otherwise false.</returns>
        private static bool IsInFolder(string folder, string? name)
        {
            // A null or empty name never counts as inside the folder.
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            // An empty folder means the current directory. The trailing separator is trimmed so
            // that exactly one is appended below.
            var root = Path.TrimEndingDirectorySeparator(Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder));
            var target = Path.GetFullPath(Path.Combine(root, name));

            // The appended separator stops a sibling prefix such as "/data/5x" from matching
            // "/data/5", and rejects the folder itself. The comparison is ordinal and
            // case-sensitive.
            return target.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal);
        }
    }
}
