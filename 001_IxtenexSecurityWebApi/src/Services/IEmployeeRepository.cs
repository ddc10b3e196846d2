/*
 * Employee data contract that mixes DataTable queries, typed lists and RepositoryResponse upserts
 * for employees, their details and their relations. Uploaded files arrive as a dictionary from
 * file name to bytes, tied to a master id.
 */
using Ixtenex.Security.WebApi.Models;
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
    public interface IEmployeeRepository
    {
        Task<RepositoryResponse> UpsertEmployee(Employee employee);

        Task<DataTable> GetEmployees();

        Task<DataTable> GetEmployeebyId(int id);

        Task<RepositoryResponse> UpsertEmployeeDetails(EmployeeDetails employeeDetails);

        Task<IEnumerable<Employee>> GetAllEmployees();

        Task<IEnumerable<EmployeeRelation>> GetEmployeeRelation();

        Task<RepositoryResponse> UpsertEmployeesDetailsAsync(EmployeesDetails employeeDetails);

        Task<DataTable> GetDocumentTypeAsync(string search);

        Task<bool> UploadFilesAsync(int masterId, Dictionary<string, byte[]> files);

        /// <summary>
        /// Returns a DataSet, so a single call can carry several related tables.
        /// </summary>
        Task<DataSet> GetEmployeesDetailsAsync(int masterId, int employeeId);
    }
}
