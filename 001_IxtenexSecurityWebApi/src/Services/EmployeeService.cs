/*
 * Fronts the employee repository. Most methods forward upserts, lookups, document-type searches,
 * file uploads and detail reads unchanged. GetEmployeeDetails is the exception: it fetches all
 * employees and all employee relations in two reads and group-joins them in memory, so each
 * employee carries its own relations. Failures in that method are logged and rethrown; the other
 * methods let repository exceptions pass through untouched.
 */
using Microsoft.Extensions.Logging;
using Ixtenex.Security.WebApi.Models;
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
    public class EmployeeService : IEmployeeService
    {
        private readonly IEmployeeRepository _employeeRepository;
        private readonly ILogger<EmployeeService> _logger;
      
        public EmployeeService(IEmployeeRepository employeeRepository, ILogger<EmployeeService> logger)
        {
            _employeeRepository = employeeRepository;
            _logger = logger;
        }
        public async Task<RepositoryResponse> UpsertEmployee(Employee employee)
        {
            return await _employeeRepository.UpsertEmployee(employee);
        }
        public async Task<DataTable> GetEmployees()
        {
            return await _employeeRepository.GetEmployees();
        }
        public async Task<DataTable> GetEmployeebyId(int id)
        {
            return await _employeeRepository.GetEmployeebyId(id);
        }
        public async Task<RepositoryResponse> UpsertEmployeeDetails(EmployeeDetails employeeDetails)
        {
            return await _employeeRepository.UpsertEmployeeDetails(employeeDetails);
        }
        public async Task<RepositoryResponse> UpsertEmployeesDetailsAsync(EmployeesDetails employeeDetails)
        {
            return await _employeeRepository.UpsertEmployeesDetailsAsync(employeeDetails);
        }
        public async Task<IEnumerable<EmployeeDetails>> GetEmployeeDetails()
        {
            try
            {
                _logger.LogInformation("Fetching Customers with Orders and Products");

                var employees = await _employeeRepository.GetAllEmployees();

                var employeerelations = await _employeeRepository.GetEmployeeRelation();

                // Each employee is paired with every relation whose EmployeeId equals the
                // employee's Id. An employee with no relations still appears, with an empty
                // EmployeeRelation sequence.
                var groupedData = from employee in employees
                                  join employeerelation in employeerelations on employee.Id equals employeerelation.EmployeeId into employeeWithrelation
                                  select new EmployeeDetails
                                  {
                                      Employee = employee,
                                      EmployeeRelation=employeeWithrelation.Select(empRel => empRel),
                                  };

                // Returned as a deferred query: both lists are already loaded, but the join itself
                // runs when the caller enumerates the result.
                return groupedData;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
        public async Task<DataTable> GetDocumentTypeAsync(string search)
        {
            return await _employeeRepository.GetDocumentTypeAsync(search);
        }
        public async Task<bool> UploadFilesAsync(int masterId, Dictionary<string, byte[]> files)
        {
            return await _employeeRepository.UploadFilesAsync(masterId, files);
        }

        /// <summary>
        /// Returns a DataSet, so the repository can hand back several tables for one master id and
        /// employee id pair.
        /// </summary>
        public async Task<DataSet> GetEmployeesDetailsAsync(int masterId, int employeeId)
        {
            return await _employeeRepository.GetEmployeesDetailsAsync(masterId, employeeId);
        }
    }
}
