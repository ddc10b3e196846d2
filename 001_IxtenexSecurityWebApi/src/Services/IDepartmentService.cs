/*
 * Service-level counterpart of IDepartmentRepository, with the same three members: upsert, text
 * search and fetch by id.
 */
using Ixtenex.Security.WebApi.Models;
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
    public interface IDepartmentService
    {
        Task<RepositoryResponse> UpsertDepartment(Department department);


        Task<DataTable> GetDepartment(string search);

        Task<DataTable> GetDepartmentbyId(int id);


    }
}
