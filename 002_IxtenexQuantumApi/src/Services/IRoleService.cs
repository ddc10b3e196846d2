/*
 * Service contract for roles with the same members as the role repository. Only the casing of the
 * summary's parameter names differs.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Service.Common.ApiResponse;

namespace Ixtenex.Quantum.Api.Services;

public interface IRoleService
{
    Task<dynamic> GetRoleSummary(int PageNo, int PageSize, string Search);
    Task<DataSet> GetRoleDetails(int roleId);
    Task<DataTable> GetAction(int screenId);
    Task<RepositoryResponse> DeleteRole(List<IdTableType> deleteId);
    Task<RepositoryResponse> UpsertRole(RoleRequest role);
}
