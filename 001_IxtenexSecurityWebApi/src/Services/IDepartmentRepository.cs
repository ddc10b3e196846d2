/*
 * Department data contract to upsert one Department, search departments by text, or fetch one
 * department by id.
 */
using Ixtenex.Security.WebApi.Models;
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
    public interface IDepartmentRepository
    {
        Task<RepositoryResponse> UpsertDepartment(Department department);

        Task<DataTable> GetDepartment(string search);

        Task<DataTable> GetDepartmentbyId(int id);


    }
}
