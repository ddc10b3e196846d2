/*
 * Data-access contract for roles: paged, searchable summaries, details by role id, actions per
 * screen, deletion by a list of id rows, and upsert.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Service.Common.ApiResponse;

namespace Ixtenex.Quantum.Api.Repositories;

public interface IRoleRepository
{
    Task<dynamic> GetRoleSummary(int pageNo,int pageSize,string search);
    Task<DataSet> GetRoleDetails(int roleId);
    Task<DataTable> GetAction(int screenId); 
    Task<RepositoryResponse> DeleteRole(List<IdTableType> deleteId);
    Task<RepositoryResponse> UpsertRole(RoleRequest role);
}
