/*
 * Declares asynchronous user data access, with writes reporting outcome as bool or
 * RepositoryResponse.
 */
using Ixtenex.Security.WebApi.Models;
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
    public interface IUserRepository
    {
        Task<bool> UpsertUserDetails(UserRequest user);
        Task<IEnumerable<User>> GetAllUsers();
        /// <summary>
        /// A lookup by username yields a sequence, not one user.
        /// </summary>
        Task<IEnumerable<UserResponse>> GetUser(string username);
        Task<RepositoryResponse> InsertUser(UserRequest user);
        Task<DataTable> GetUserData();
        Task<string> GetUserCacheData();
    }
}
