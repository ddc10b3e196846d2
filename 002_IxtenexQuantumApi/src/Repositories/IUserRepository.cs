/*
 * Data-access contract for sign-in and sign-out, screens and actions, user maintenance, user
 * files, passwords and user document mapping.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Service.Common.ApiResponse;

namespace Ixtenex.Quantum.Api.Repositories;

public interface IUserRepository
{
    /// <summary>
    /// CheckClient and ValidateUser return procedure responses, while the write members return
    /// repository responses. CheckClient also takes a unique id string.
    /// </summary>
    Task<ProcedureResponse> CheckClient(LoginRequest loginRequest,string uniqueId);
    Task<ProcedureResponse> ValidateUser(LoginRequest loginRequest);
    Task<RepositoryResponse> Logout(string deviceToken);
    Task<DataTable> GetScreens();
    Task<DataTable> GetUserScreens();
    Task<DataTable> GetUserAction(int screenId);
    Task<object> GetUserSummary(int pageNo, int pageSize, string search);
    Task<DataTable> GetUserDetails(int id);
    Task<RepositoryResponse> UpsertUser(UserRequest user);
    Task<RepositoryResponse> DeleteUser(List<IdTableType> id);
    Task<DataTable> GetTimeZone(int type, string search);
    Task<DataTable> GetRole(string search);
    Task<RepositoryResponse> UpdateUserFiles(int id, string image, string signature);
    Task<RepositoryResponse> DeleteFile(DeleteFileRequest deleteRequest);
    /// <summary>
    /// UpdatePassword names no user, unlike UpdateOtherUserPassword, which takes the target user's
    /// id.
    /// </summary>
    Task<RepositoryResponse> UpdatePassword(string oldPassword, string newPassword);
    Task<RepositoryResponse> UpdateOtherUserPassword(string password, int newUserId);
    /// <summary>
    /// ForgotPassword takes a link string alongside the request.
    /// </summary>
    Task<RepositoryResponse> ForgotPassword(ForgotPasswordRequest request, string link);
    Task<RepositoryResponse> ResetPassword(ResetPasswordRequest request);
    Task<RepositoryResponse> UpsertUserDocMap(UserDocMapRequest user);
}
