/*
 * Declares asynchronous user operations, largely mirroring the repository contract.
 */
using Ixtenex.Security.WebApi.Models;
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
    public interface IUserService
    {
        Task<bool> UpsertUser(UserRequest user);
        Task<IEnumerable<User>> GetAllUsers();
        /// <summary>
        /// Cached users come back as an untyped object, paged by number and size.
        /// </summary>
        Task<object> GetUserCache(bool refreshFlag, int pageNumber, int pageSize);
        Task<UserResponse> GetUser(string userName);
        Task<RepositoryResponse> InsertUser(UserRequest user);
        Task<DataTable> GetUserData();
    }
}
