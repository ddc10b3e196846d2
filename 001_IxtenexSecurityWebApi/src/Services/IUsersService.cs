/*
 * Declares asynchronous user administration returning DataTable results by integer user id.
 */
using Ixtenex.Security.WebApi.Models;
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
	public interface IUsersService
	{
        Task<DataTable> GetUsersSummary();
        Task<DataTable> GetRoles();
        Task<DataTable> GetUserDetails(int userId);
        /// <summary>
        /// Takes ids as one string, unlike GetUserDetails.
        /// </summary>
        Task<RepositoryResponse> DeleteUsers(string usersId);
        Task<RepositoryResponse> UpsertUser(UserRequest user);
    }
}
