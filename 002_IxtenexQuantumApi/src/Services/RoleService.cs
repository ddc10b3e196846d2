/*
 * Role service whose methods forward their arguments unchanged to IRoleRepository for the paged
 * summary, the details of one id, the actions of a screen, upsert and delete. It holds no state
 * beyond the repository.
 */
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Repositories;
using Ixtenex.Service.Common.ApiResponse;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace Ixtenex.Quantum.Api.Services
{
    public class RoleService : IRoleService
    {
        private readonly IRoleRepository _roleRepository;

        public RoleService(IRoleRepository roleRepository)
        {
            _roleRepository = roleRepository;
        }

        public async Task<object> GetRoleSummary(int pageNo, int pageSize, string search)
        {
            return await _roleRepository.GetRoleSummary(pageNo, pageSize, search);
        }
        public async Task<DataSet> GetRoleDetails(int id)
        {
            return await _roleRepository.GetRoleDetails(id);
        }
        public async Task<DataTable> GetAction(int screenId)
        {
            return await _roleRepository.GetAction(screenId);
        }
        public async Task<RepositoryResponse> UpsertRole(RoleRequest role)
        {
            return await _roleRepository.UpsertRole(role);
        }

        /// <summary>
        /// DeleteRole takes a list of IdTableType values, so several roles can be passed in one
        /// call, and the list is handed on as it is.
        /// </summary>
        public async Task<RepositoryResponse> DeleteRole(List<IdTableType>id)
        {
            return await _roleRepository.DeleteRole(id);
        }
    }
}
