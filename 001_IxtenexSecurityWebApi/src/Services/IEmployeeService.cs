/*
 * Service-level employee contract that matches the repository for upserts, queries, document types
 * and uploads. It returns details as typed EmployeeDetails items and declares neither
 * GetAllEmployees nor GetEmployeeRelation.
 */
using Ixtenex.Security.WebApi.Models;
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
    public interface IEmployeeService
    {
        Task<RepositoryResponse> UpsertEmployee(Employee employee);


        Task<DataTable> GetEmployees();

        Task<DataTable> GetEmployeebyId(int id);

        Task<RepositoryResponse>UpsertEmployeeDetails(EmployeeDetails employeeDetails);

        Task<RepositoryResponse> UpsertEmployeesDetailsAsync(EmployeesDetails employeeDetails);

        Task<IEnumerable<EmployeeDetails>> GetEmployeeDetails();

        Task<DataTable> GetDocumentTypeAsync(string search);

        /// <summary>
        /// The files are keyed by name and their content is raw bytes, as in the repository.
        /// </summary>
        Task<bool> UploadFilesAsync(int masterId, Dictionary<string, byte[]> files);

        Task<DataSet> GetEmployeesDetailsAsync(int masterId, int employeeId);

    }
}
