/*
 * User data contract: a summary, the role list and one user's details come back as DataTables,
 * while delete and upsert return a RepositoryResponse.
 */
using Ixtenex.Security.WebApi.Models;
using System.Data;

namespace Ixtenex.Security.WebApi.Repositories
{
    public interface IUsersRepository
    {
        Task<DataTable> GetUserSummary();
        Task<DataTable> GetRoles();
        Task<DataTable> GetUserDetails(int userId);
        Task<RepositoryResponse> DeleteUsers(string usersId);
        Task<RepositoryResponse> UpsertUser(UserRequest user);
    }
}
