/*
 * Role data contract in which the reads return DataTables, while delete and upsert return a
 * RepositoryResponse. A role links to profiles, master data, entry restrictions, transaction
 * rights and per-menu action additions and exclusions.
 */
using Ixtenex.Security.WebApi.Models;
using System.Data;

namespace Ixtenex.Security.WebApi.Repositories
{
    public interface IRoleRepository
    {
        Task<DataTable> GetRoleSummary();
        Task<DataTable> GetProfiles(int roleId);
        Task<DataTable> GetRoleProfiles(int roleId);
        Task<DataTable> GetRoleDetails(int roleId);
        Task<DataTable> GetRoleActions(int menuId, string profileId);
        Task<DataTable> GetAllMasters();
        Task<DataTable> GetEntryRestriction(int roleId);
        Task<DataTable> GetTransactionRights(int roleId);
        /// <summary>
        /// Takes the role id as a string, while the other members take an int.
        /// </summary>
        Task<RepositoryResponse> DeleteRole(string roleId);
        Task<DataTable> GetMasterData(int masterId, string condition, int typeId);
        /// <summary>
        /// Besides the id, the name and the profile id, only transRights is required, and the role
        /// masters and the menu action additions and exclusions default to null when omitted.
        /// </summary>
        Task<RepositoryResponse> UpsertRole(int roleId, string roleName, string profileId, RoleTransRightsTableType transRights, List<RolesMastersTableType>? roleMaster = null,
        List<SelectedMenuActionTableType>? menuActionAddition = null, List<SelectedMenuActionTableType>? menuActionExclusion = null);
    }
}
