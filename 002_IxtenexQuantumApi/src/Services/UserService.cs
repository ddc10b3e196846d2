using System.Data;
using AutoMapper;
using Microsoft.Extensions.Options;
using Ixtenex.Quantum.Api.Clients;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Models.UserFileUploads;
using Ixtenex.Quantum.Api.Repositories;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.CommonService;
using Ixtenex.Service.Common.Enums;
using Ixtenex.Service.Common.Models;

namespace Ixtenex.Quantum.Api.Services
{
    /// <summary>
    /// Service class responsible for handling user-related operations, including authentication, user management, and client license validation.
    /// </summary>
    public class UserService(IUserRepository userRepository, IFileService fileService, IMapper mapper, IOptions<DocumentSettings> documentSettings, IClientKeyEnroller clientKeyEnroller, IAuthenticationContext authenticationContext, IEmailService emailService) : IUserService
    {
        /// <summary>
        /// Repository for performing user-related database operations.
        /// </summary>
        private readonly IUserRepository _userRepository = userRepository;

        /// <summary>
        /// Service for file handling operations like uploading, deleting, or retrieving files.
        /// </summary>
        private readonly IFileService _fileService = fileService;

        /// <summary>
        /// Object mapper for converting between domain models and DTOs (e.g., AutoMapper).
        /// </summary>
        private readonly IMapper _mapper = mapper;

        /// <summary>
        /// Configuration settings for document storage paths.
        /// </summary>
        private readonly DocumentSettings _documentSettings = documentSettings.Value;

        /// <summary>
        /// Service responsible for managing encrypted client identifier enrollment and validation.
        /// </summary>
        private readonly IClientKeyEnroller _clientKeyEnroller = clientKeyEnroller;

        /// <summary>
        /// Service that retrieves user context and database context for the current session.
        /// </summary>
        private readonly IAuthenticationContext _authenticationContext = authenticationContext;

        /// <summary>
        /// Sends the reset email built from the repository result in ForgotPassword.
        /// </summary>
        private readonly IEmailService _emailService = emailService;

        /// <summary>
        /// Validates the user login credentials and returns a response containing login status and session token.
        /// </summary>
        /// <param name="loginRequest">Login credentials submitted by the user.</param>
        /// <returns>A ProcedureResponse containing user validation result.</returns>
        public async Task<ProcedureResponse> ValidateUser(LoginRequest loginRequest)
        {
            return await _userRepository.ValidateUser(loginRequest);
        }

        /// <summary>
        /// Validates if the current client is licensed and also performs user login validation if client validation passes.
        /// </summary>
        /// <param name="loginRequest">Login request containing username and password.</param>
        /// <returns>A ProcedureResponse indicating validation result.</returns>
        public async Task<ProcedureResponse> ValidateLicensedUser(LoginRequest loginRequest)
        {
            var encryptedUniqueId = await _clientKeyEnroller.GetEncryptedUniqueId();
            // The client check always runs before the credential check, using the encrypted unique
            // id from the enroller.
            var clientCheckResponse = await _userRepository.CheckClient(loginRequest, encryptedUniqueId!.Data!);

            // Any OutputId other than 1 returns the client-check response unchanged, so
            // credentials are never checked for an unlicensed client.
            if (clientCheckResponse.OutputId != 1)
                return clientCheckResponse;

            return await _userRepository.ValidateUser(loginRequest);
        }

        /// <summary>
        /// Logs out the user by deactivating the session using the device token.
        /// </summary>
        /// <param name="deviceToken">The device token of the logged-in user.</param>
        /// <returns>A RepositoryResponse containing logout result.</returns>
        public async Task<RepositoryResponse> Logout(string deviceToken)
        {
            return await _userRepository.Logout(deviceToken);
        }

        /// <summary>
        /// Retrieves all available screens in the system.
        /// </summary>
        /// <returns>A DataTable containing screen details.</returns>
        public async Task<DataTable> GetScreens()
        {
            return await _userRepository.GetScreens();
        }

        /// <summary>
        /// Retrieves screens associated with the logged-in user's role.
        /// </summary>
        /// <returns>A DataTable of assigned screens.</returns>
        public async Task<DataTable> GetUserScreens()
        {
            return await _userRepository.GetUserScreens();
        }

        /// <summary>
        /// Retrieves permitted actions for a specific screen.
        /// </summary>
        /// <param name="screenId">Screen identifier.</param>
        /// <returns>A DataTable containing permitted action(s) on a specific screen.</returns>
        public async Task<DataTable> GetUserAction(int screenId)
        {
            return await _userRepository.GetUserAction(screenId);
        }

        /// <summary>
        /// Retrieves paginated and searchable list of users.
        /// </summary>
        /// <param name="pageNo">Page number.</param>
        /// <param name="pageSize">Page size.</param>
        /// <param name="search">Search text filter.</param>
        /// <returns>A paginated user summary object.</returns>
        public async Task<dynamic> GetUserSummary(int pageNo, int pageSize, string? search)
        {
            return await _userRepository.GetUserSummary(pageNo, pageSize, search);
        }

        /// <summary>
        /// Retrieves detailed information of a specific user, including file paths for associated images and signatures.
        /// </summary>
        /// <param name="id">Unique identifier of the user.</param>
        /// <returns>DataTable containing user details and associated file paths.</returns>
        public async Task<DataTable> GetUserDetails(int id)
        {
            var userDetailsTable = await _userRepository.GetUserDetails(id);

            // A null table makes this test false and is returned as null. An empty table is
            // returned without the extra columns.
            if (userDetailsTable?.Rows.Count > 0)
            {
                // The columns are added only when rows exist. Rows with no image or signature get
                // "" rather than null.
                userDetailsTable.Columns.Add("ImagePath", typeof(string));
                userDetailsTable.Columns.Add("SignaturePath", typeof(string));

                foreach (DataRow row in userDetailsTable.Rows)
                {
                    var imageField = row.Field<string>("Image");

                    var imagePath = !string.IsNullOrEmpty(imageField) ? await ModifyField(imageField) : "";

                    var signatureField = row.Field<string>("Signature");

                    var signaturePath = !string.IsNullOrEmpty(signatureField) ? await ModifyField(signatureField) : "";

                    row.SetField("ImagePath", imagePath);
                    row.SetField("SignaturePath", signaturePath);
                }
            }

            return userDetailsTable;
        }

        /// <summary>
        /// Inserts or updates a user record in the system.
        /// </summary>
        /// <param name="user">User request containing user details.</param>
        /// <returns>A RepositoryResponse with insert/update status.</returns>
        public async Task<RepositoryResponse> UpsertUser(UserRequest user)
        {
            return await _userRepository.UpsertUser(user);
        }

        /// <summary>
        /// Deletes one or multiple users based on their IDs.
        /// </summary>
        /// <param name="id">List of user IDs to delete.</param>
        /// <returns>A RepositoryResponse indicating success or failure.</returns>
        public async Task<RepositoryResponse> DeleteUser(List<IdTableType> id)
        {
            return await _userRepository.DeleteUser(id);
        }

        /// <summary>
        /// Retrieves list of timezone based on the type and search filter.
        /// </summary>
        /// <param name="type">Timezone filter type.</param>
        /// <param name="search">Timezone search filter.</param>
        /// <returns>A DataTable of timezone.</returns>
        public async Task<System.Data.DataTable> GetTimeZone(int type, string? search)
        {
            return await _userRepository.GetTimeZone(type, search);
        }

        /// <summary>
        /// Retrieves list of roles based on the search filter.
        /// </summary>
        /// <param name="search">Role search filter.</param>
        /// <returns>A DataTable of roles.</returns>
        public async Task<System.Data.DataTable> GetRole(string? search)
        {
            return await _userRepository.GetRole(search);
        }

        /// <summary>
        /// Uploads and stores user files (image and signature) in storage and saves details to the database.
        /// </summary>
        /// <param name="userFiles">List of user files to upload.</param>
        /// <param name="id">Identifier of the user record.</param>
        /// <returns>A FileUploadResults indicating upload/save result.</returns>
        public async Task<FileUploadResults> UploadUserFiles(List<UploadFile> userFiles, int id)
        {
            var basePath = _documentSettings.UserFilePath;

            var tenant = await _authenticationContext.GetDatabase();

            var fullPath = Path.Combine(basePath, tenant);

            // With no files the file service is skipped and the result is an empty list. Neither
            // failure check then fires, so the repository update still runs with null image and
            // signature names.
            List<FileUploadResponse>? userFileResults = userFiles.Count != 0 ? await _fileService.UploadFiles(userFiles, fullPath) : [];

            // Only the first successful result per field is used, and its Data is taken as the
            // stored file name. The name is null when that field has no successful upload.
            var fileNameImage = (string?)userFileResults?.FirstOrDefault(x => x.ErrorType == ErrorType.Success && x.FieldType == FieldType.File_Image)?.Data;

            var fileNameSignature = (string?)userFileResults?.FirstOrDefault(x => x.ErrorType == ErrorType.Success && x.FieldType == FieldType.File_Signature)?.Data;

            // This is true only when failures exist for both the image and the signature. A lone
            // failed image, with no signature sent, is not "fully failed" and falls through to the
            // partial branch.
            if (IsFullyFailed(userFileResults!))
            {
                return new FileUploadResults
                {
                    ErrorType = ErrorType.Failed, 
                    Message = "Both Image and Signature are failed to upload", 
                    Result = _mapper.Map<List<FileUploadDetails>>(userFileResults)
                };
            }

            List<FileUploadDetails> fileUploadDetails = [];

            // The fully-failed case has already returned, so true here means exactly one of the
            // two fields failed.
            var isPartiallyUploaded = IsPartiallyUploaded(userFileResults!);

            if (isPartiallyUploaded)
            {
                // Only failed entries are listed here. The successful field is reported through
                // the repository response appended below.
                fileUploadDetails.AddRange(_mapper.Map<List<FileUploadDetails>>(userFileResults!.Where(x => x.ErrorType == ErrorType.Failed)));

                // A single file that failed means nothing succeeded, so this returns before the
                // database is touched.
                if (userFiles.Count == 1)
                {
                    return new FileUploadResults
                    {
                        ErrorType = ErrorType.Failed,
                        Message = "Failed to upload file",
                        Result = _mapper.Map<List<FileUploadDetails>>(userFileResults)
                    };
                }
            }

            // Either name may be null when its field was not uploaded or failed.
            var response = await _userRepository.UpdateUserFiles(id, fileNameImage!, fileNameSignature!);

            fileUploadDetails.Add(_mapper.Map<FileUploadDetails>(response));

            return new FileUploadResults
            {
                ErrorType = isPartiallyUploaded ? ErrorType.Failed : response.ErrorType,
                Message = PopulateMessage(isPartiallyUploaded, response.ErrorType!, response.OutputMessage!),
                Result = fileUploadDetails
            };
        }

        /// <summary>
        /// This needs failure entries for both fields, so an empty list gives false.
        /// </summary>
        private static bool IsFullyFailed(List<FileUploadResponse> uploadFileResult)
        {
            return IsAnyErrorInImageUpload(uploadFileResult) && IsAnyErrorInSignatureUpload(uploadFileResult);
        }

        /// <summary>
        /// This is also true when both fields failed. UploadUserFiles checks IsFullyFailed first,
        /// so it only sees the one-field case.
        /// </summary>
        private static bool IsPartiallyUploaded(List<FileUploadResponse> uploadFileResult) 
        {
            return IsAnyErrorInImageUpload(uploadFileResult) || IsAnyErrorInSignatureUpload(uploadFileResult);
        }

        private static bool IsAnyErrorInImageUpload(List<FileUploadResponse> uploadFileResult)
        {
            return uploadFileResult.Any( x => x.ErrorType == ErrorType.Failed && x.FieldType == FieldType.File_Image);
        }

        private static bool IsAnyErrorInSignatureUpload(List<FileUploadResponse> uploadFileResult) 
        {
            return uploadFileResult.Any( x => x.ErrorType == ErrorType.Failed && x.FieldType == FieldType.File_Signature);
        }

        /// <summary>
        /// Partial with a successful update gives the fixed text. Partial with a failed update
        /// prefixes the repository message. A non-partial Expired result gives a fixed text, and
        /// anything else passes the repository message through.
        /// </summary>
        private static string PopulateMessage(bool isPartiallyUploaded, ErrorType errorType, string outputMessage)
        {
            if (isPartiallyUploaded)
            {
                return errorType != ErrorType.Success ? "One of the files failed to upload: " + outputMessage : "One of the files failed to upload.";
            }

            return errorType == ErrorType.Expired ? "Updating file(s) failed." : outputMessage;
        }

        /// <summary>
        /// Combines base document path and database/tenant path with a filename to build a full user file path.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>Full file path as a string.</returns>
        private async Task<string> ModifyField(string fileName)
        {
            // This path is built from GetUserFilePath, whereas upload and delete use UserFilePath.
            // It awaits GetDatabase on every call, once per non-empty field per row.
            var basePath = _documentSettings.GetUserFilePath;

            var tenant = await _authenticationContext.GetDatabase();

            var fullPath = Path.Combine(basePath, tenant);

            // For example, base "files", tenant "t1" and file "a.png" give "files/t1/a.png".
            return Path.Combine(fullPath, fileName);
        }

        /// <summary>
        /// Deletes a file from both storage and database based on the delete request.
        /// </summary>
        /// <param name="deleteRequest">DTO containing file ID and file name.</param>
        /// <returns>A RepositoryResponse indicating file deletion result.</returns>
        public async Task<RepositoryResponse> DeleteFile(DeleteFileRequest deleteRequest)
        {
            // The database record is removed first. The file is touched only if that succeeded,
            // and if the name resolves outside the tenant folder the file is left in place.
            var response = await _userRepository.DeleteFile(deleteRequest);

            if (response.ErrorType == ErrorType.Success)
            {
                var basePath = _documentSettings.UserFilePath;

                var tenant = await _authenticationContext.GetDatabase();

                var fullPath = Path.Combine(basePath, tenant);

                // A name with ".." segments or an absolute path that lands outside the tenant
                // folder is not deleted.
                if (IsInFolder(fullPath, deleteRequest.FileName))
                {
                    await _fileService.DeleteFile(fullPath, deleteRequest.FileName!);
                }
            }

            return response;
        }

        /// <summary>
        /// Determines whether the given file name resolves to a location inside the given folder.
        /// </summary>
        /// <param name="folder">Folder the file is expected to be in.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>True if the file lies inside the folder; otherwise false.</returns>
        private static bool IsInFolder(string folder, string? fileName)
        {
            // A null or empty name never counts as inside the folder.
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            // An empty folder means the current directory. The trailing separator is trimmed so
            // that exactly one is appended below.
            var root = Path.TrimEndingDirectorySeparator(Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder));
            // Path.Combine returns an absolute name unchanged. For example, root "/data/t1" with
            // "../t2/a.png" resolves to "/data/t2/a.png", and with "a.png" to "/data/t1/a.png".
            var target = Path.GetFullPath(Path.Combine(root, fileName));

            // The appended separator stops a sibling such as "/data/t1x/a.png" from matching
            // "/data/t1", and rejects the folder itself. The comparison is ordinal, so it is
            // case-sensitive.
            return target.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal);
        }

        /// <summary>
        /// Updates the current logged-in user's password.
        /// </summary>
        /// <param name="oldPassword">Old password of user.</param>
        /// <param name="newPassword">New password to update.</param>
        /// <returns>A RepositoryResponse containing the outcome of the password update.</returns>
        public async Task<RepositoryResponse> UpdatePassword(string oldPassword, string newPassword)
        {
            return await _userRepository.UpdatePassword(oldPassword, newPassword);
        }

        /// <summary>
        /// Updates the password of any user based on the user ID (admin level operation).
        /// </summary>
        /// <param name="password">New password to update.</param>
        /// <param name="userId">User ID of the target user.</param>
        /// <returns>A RepositoryResponse indicating update result.</returns>
        public async Task<RepositoryResponse> UpdateOtherUserPassword(string password, int userId)
        {
            return await _userRepository.UpdateOtherUserPassword(password, userId);
        }

        /// <summary>
        /// Initiates the forgot password workflow by generating a reset link and sending an email to the user.
        /// </summary>
        /// <param name="request">Forgot password request containing user credentials.</param>
        /// <returns>A RepositoryResponse containing status of the forgot password action.</returns>
        public async Task<RepositoryResponse> ForgotPassword(ForgotPasswordRequest request)
        {
            // PWDResetUrl is passed so the repository can build the reset link.
            var result = await _userRepository.ForgotPassword(request, _documentSettings.PWDResetUrl);

            // A null Data means there is nothing to email, and the repository result is returned
            // as is.
            if(result.Data == null)
            {
                return result;
            }

            var (repoResponse, isEmailSent) = await _emailService.EmailContent(result);

            // If sending fails, the email service's response replaces the repository result, even
            // though the repository call has already completed.
            return isEmailSent ? result : repoResponse;
        }

        /// <summary>
        /// Resets the user password using the provided reset token and new password.
        /// </summary>
        /// <param name="request">Reset password request with token and new password.</param>
        /// <returns>A RepositoryResponse containing reset result.</returns>
        public async Task<RepositoryResponse> ResetPassword(ResetPasswordRequest request)
        {
            return await _userRepository.ResetPassword(request);
        }

        /// <summary>
        /// Insert or update user document mapping based on the request.
        /// </summary>
        /// <param name="user">User document mapping request containing whether document should be allowed or not.</param>
        /// <returns>A RepositoryResponse with document mapping status.</returns>
        public async Task<RepositoryResponse> UpsertUserDocMap(UserDocMapRequest user)
        {
            return await _userRepository.UpsertUserDocMap(user);
        }
    }
}
