/*
 * Every method forwards its arguments unchanged to IRoleRepository and returns the awaited result
 * as is, with no validation, caching or error mapping added. Reads return DataTables, and the
 * delete and upsert writes return RepositoryResponse, so callers must check ErrorType themselves.
 * The service therefore keeps no state beyond the injected repository, and any null, empty or
 * invalid input reaches the repository as given.
 */
using System.Data;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Repositories;

namespace Ixtenex.Security.WebApi.Services;

public class RoleService(IRoleRepository roleRepository) : IRoleService
{
    private readonly IRoleRepository _roleRepository = roleRepository;

    public async Task<DataTable> GetRoleSummary()
    {
        return await _roleRepository.GetRoleSummary();
    }

    public async Task<DataTable> GetProfiles(int roleId)
    {
        return await _roleRepository.GetProfiles(roleId);
    }

    public async Task<DataTable> GetRoleProfiles(int roleId)
    {
        return await _roleRepository.GetRoleProfiles(roleId);
    }

    public async Task<DataTable> GetRoleDetails(int roleId)
    {
        return await _roleRepository.GetRoleDetails(roleId);
    }

    public async Task<DataTable> GetRoleActions(int menuId, string profileId)
    {
        return await _roleRepository.GetRoleActions(menuId, profileId);
    }

    public async Task<DataTable> GetAllMasters()
    {
        return await _roleRepository.GetAllMasters();
    }

    public async Task<DataTable> GetEntryRestriction(int roleId)
    {
        return await _roleRepository.GetEntryRestriction(roleId);
    }

    public async Task<DataTable> GetTransactionRights(int roleId)
    {
        return await _roleRepository.GetTransactionRights(roleId);
    }

    /// <summary>
    /// The role id arrives here as a string, unlike the int ids of the read methods, and is passed
    /// through without parsing.
    /// </summary>
    public async Task<RepositoryResponse> DeleteRole(string roleId)
    {
        return await _roleRepository.DeleteRole(roleId);
    }

    public async Task<DataTable> GetMasterData(int masterId, string condition, int typeId)
    {
        return await _roleRepository.GetMasterData(masterId, condition, typeId);
    }

    /// <summary>
    /// The three lists default to null and reach the repository as null when omitted, so the
    /// repository decides whether null means "no change" or "clear".
    /// </summary>
    public async Task<RepositoryResponse> UpsertRole(int roleId, string roleName, string profileId, RoleTransRightsTableType transRights, List<RolesMastersTableType>? roleMaster = null, List<SelectedMenuActionTableType>? menuActionAddition = null, List<SelectedMenuActionTableType>? menuActionExclusion = null)
    {
        return await _roleRepository.UpsertRole(roleId, roleName, profileId, transRights, roleMaster, menuActionAddition, menuActionExclusion);
    }
}
