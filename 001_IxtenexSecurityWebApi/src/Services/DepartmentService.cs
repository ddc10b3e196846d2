/*
 * Passes department upserts, searches and id lookups to the injected department repository and
 * returns each result unchanged. The search string is handed on as given, so any handling of an
 * empty or null search belongs to the repository.
 */
using Microsoft.Extensions.Logging;
using Ixtenex.Security.WebApi.Models;
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
    public class DepartmentService : IDepartmentService
    {
        private readonly IDepartmentRepository _departmentRepository;
       
        public DepartmentService(IDepartmentRepository departmentRepository)
        {
            _departmentRepository = departmentRepository;
        }

        public async Task<RepositoryResponse> UpsertDepartment(Department department)
        {
            return await _departmentRepository.UpsertDepartment(department);
        }
        public async Task<DataTable> GetDepartment(string search)
        {
            return await _departmentRepository.GetDepartment(search);
        }
        public async Task<DataTable> GetDepartmentbyId(int id)
        {
            return await _departmentRepository.GetDepartmentbyId(id);
        }
    }
}
