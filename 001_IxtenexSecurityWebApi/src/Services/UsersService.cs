/*
 * Forwards each call unchanged to IUsersRepository: summary, roles and per-user details come back
 * as DataTables, while the delete and upsert writes return RepositoryResponse for the caller to
 * inspect.
 */
using System.Data;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Repositories;

namespace Ixtenex.Security.WebApi.Services;

public class UsersService(IUsersRepository usersRepository) : IUsersService
{
    private readonly IUsersRepository _usersRepository = usersRepository;
    public async Task<DataTable> GetUsersSummary()
    {
        return await _usersRepository.GetUserSummary();
    }

    public async Task<DataTable> GetRoles()
    {
        return await _usersRepository.GetRoles();
    }
    public async Task<DataTable> GetUserDetails(int userId)
    {
        return await _usersRepository.GetUserDetails(userId);
    }

    /// <summary>
    /// The ids arrive as a single string and are passed on without parsing.
    /// </summary>
    public async Task<RepositoryResponse> DeleteUsers(string usersId)
    {
        return await _usersRepository.DeleteUsers(usersId);
    }

    public async Task<RepositoryResponse> UpsertUser(UserRequest user)
    {
        return await _usersRepository.UpsertUser(user);
    }
}
