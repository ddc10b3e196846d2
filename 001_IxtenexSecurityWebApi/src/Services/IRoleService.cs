/*
 * Declares asynchronous role administration: reads return untyped DataTable results keyed by
 * integer ids, while deletion and upsert report their outcome as a RepositoryResponse.
 */
using Ixtenex.Security.WebApi.Models;
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
	public interface IRoleService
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
        /// Here the role id is a string, unlike the reads.
        /// </summary>
        Task<RepositoryResponse> DeleteRole(string roleId);
        Task<DataTable> GetMasterData(int masterId, string condition, int typeId);
        /// <summary>
        /// Only the three lists are optional, defaulting to null; transRights must always be
        /// passed.
        /// </summary>
        Task<RepositoryResponse> UpsertRole(int roleId, string roleName, string profileId, RoleTransRightsTableType transRights, List<RolesMastersTableType>? roleMaster = null, List<SelectedMenuActionTableType>? menuActionAddition = null, List<SelectedMenuActionTableType>? menuActionExclusion = null);
    }
}
