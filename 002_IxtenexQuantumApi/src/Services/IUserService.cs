/*
 * Declares the asynchronous user operations, from login checks and logout through screen lookups,
 * user upkeep, file uploads and password changes. Lookups return raw DataTable rows, writes return
 * a RepositoryResponse, and both login checks return a ProcedureResponse.
 */
using System.Data;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Models.UserFileUploads;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.Models;

namespace Ixtenex.Quantum.Api.Services
{
    public interface IUserService
    {
        Task<ProcedureResponse> ValidateUser(LoginRequest loginRequest);

        Task<ProcedureResponse> ValidateLicensedUser(LoginRequest loginRequest);

        Task<RepositoryResponse> Logout(string deviceToken);

        Task<DataTable> GetScreens();

        Task<DataTable> GetUserScreens();

        Task<DataTable> GetUserAction(int screenId);

        Task<object> GetUserSummary(int PageNo, int PageSize, string Search);

        Task<DataTable> GetUserDetails(int id);

        Task<RepositoryResponse> UpsertUser(UserRequest user);

        /// <summary>
        /// Takes a list of IdTableType values, so several users can be deleted in one call.
        /// </summary>
        Task<RepositoryResponse> DeleteUser(List<IdTableType> id);

        Task<DataTable> GetTimeZone(int type, string search);

        Task<DataTable> GetRole(string search);

        Task<FileUploadResults> UploadUserFiles(List<UploadFile> userFiles, int id);

        Task<RepositoryResponse> DeleteFile(DeleteFileRequest deleteRequest);

        /// <summary>
        /// Takes no user id, so its arguments do not choose whose password changes;
        /// UpdateOtherUserPassword names its target with newUserId instead.
        /// </summary>
        Task<RepositoryResponse> UpdatePassword(string oldPassword, string newPassword);

        Task<RepositoryResponse> UpdateOtherUserPassword(string password, int newUserId);

        Task<RepositoryResponse> ForgotPassword(ForgotPasswordRequest request);

        Task<RepositoryResponse> ResetPassword(ResetPasswordRequest request);

        Task<RepositoryResponse> UpsertUserDocMap(UserDocMapRequest user);
    }
}
