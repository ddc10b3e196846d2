/*
 * Saves and reads employees, their relations, attachments and department links through stored
 * procedures, and writes uploaded files to a folder for each master. Most methods hand a callback
 * to the transaction service, which supplies a connection and transaction that the common entity
 * service uses to run a procedure and return a DataTable or DataSet. Upserts pass the reply to
 * ValidateFetchResults, which maps the iId status of the first row to a RepositoryResponse. File
 * paths come from two configuration keys, one for writing uploads and one passed to the details
 * procedure. Every method with a try block logs the exception message and rethrows it.
 */
using System.Data.SqlClient;
using Ixtenex.Security.WebApi.CommonService;
using Ixtenex.Security.WebApi.Enums;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Repositories.DataScripts;
using Ixtenex.Service.Common.UtilityManager;
using System.Data;
using System.Data.Common;
using System.IO;
using Microsoft.Extensions.Configuration;
using System.Security.Claims;
using System.Linq;

namespace Ixtenex.Security.WebApi.Services
{
    /// <summary>
    /// EmployeeRepository.
    /// </summary>
    public class EmployeeRepository : IEmployeeRepository
    {
        private readonly IDbTransactionService _dbTransactionService;
        private readonly ICommonEntityService _commonEntityService;
        private readonly ILogger<EmployeeRepository> _logger;
        /// <summary>
        /// Supplies the EmployeeApiFilePath and GetEmployeeApiFilePath settings read by the file
        /// methods; the database methods don't use it.
        /// </summary>
        private readonly IConfiguration _configuration;



        public EmployeeRepository(ICommonEntityService commonEntityService, IDbTransactionService dbTransactionService, ILogger<EmployeeRepository> logger, IConfiguration configuration)

        {
            _commonEntityService = commonEntityService;
            _dbTransactionService = dbTransactionService;
            _logger = logger;
            _configuration = configuration;
        }

        /// <summary>
        /// Method to upsert the Employee details
        /// </summary>
        /// <param name="employee"></param>
        /// <returns></returns>
        public async Task<RepositoryResponse> UpsertEmployee(Employee employee)
        {
            DataTable returnValue;
            try
            {
                _logger.LogInformation("Upserting Employee deatails ");
                returnValue = new DataTable();
                await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
                {
                    // The eleven values map one to one onto the procedure's parameters, so each
                    // name here must match a parameter the procedure declares.
                    var parameters = new List<SqlParameter>
                     {
                         new SqlParameter("@iId", employee.Id),
                         new SqlParameter("@sName", employee.Name),
                        new SqlParameter("@dDob", employee.Dob),
                        new SqlParameter("@sAddress", employee.Address),
                        new SqlParameter("@iCityId", employee.CityId),
                        new SqlParameter("@iCountryId", employee.CountryId),
                        new SqlParameter("@iPinCode", employee.PinCode),
                        new SqlParameter("@dDateofJoining", employee.DateofJoining),
                        new SqlParameter("@iDepartmentId", employee.DepartmentId),
                        new SqlParameter("@nPreviousSalary", employee.PreviousSalary),
                        new SqlParameter("@nCurrentSalary", employee.CurrentSalary)
                     };
                    returnValue = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, EmployeeScripts.UpsertEmployeeProcedure(), parameters.ToArray());

                });
                _logger.LogInformation("Validating Upsert result.");
                // The status is read only after the transaction call returns, so -1 or -2 come
                // back as a response and not as an exception.
                return ValidateFetchResults(returnValue);

            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }

        }

        /// <summary>
        /// Method to Get the Employees
        /// </summary>
        /// <returns></returns>
        public async Task<DataTable> GetEmployees()
        {
            DataTable employees;
            try
            {
                _logger.LogInformation("Fetching Employees deatails ");
                employees = new DataTable();
                await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
                {

                    // Null is passed for the parameter array, so the procedure runs with none
                    // supplied; GetEmployeebyId calls the same procedure with an id.
                    employees = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, EmployeeScripts.GetEmployeeProcedure(), null);

                });
                return employees;

            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }

        }

        /// <summary>
        /// Method to Get the Employeebyid details
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<DataTable> GetEmployeebyId(int id)
        {
            DataTable employee;
            try
            {
                _logger.LogInformation("Fetching Employee deatails ");
                employee = new DataTable();
                await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
                {
                    var parameters = new List<SqlParameter>
                    {
                        new SqlParameter("id", id)
                    };
                    employee = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, EmployeeScripts.GetEmployeeProcedure(), parameters.ToArray());

                });
                return employee;


            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }

        }

        /// <summary>
        /// Method to upsert the UpsertEmployeeDetails
        /// </summary>
        /// <param name="employeeDetails"></param>
        /// <returns></returns>
        public async Task<RepositoryResponse> UpsertEmployeeDetails(EmployeeDetails employeeDetails)
        {
            DataTable returnValue;
            // Receives each relation insert result in turn; each pass of the loop replaces the
            // previous one.
            DataTable nestedValue;
            try
            {
                _logger.LogInformation("Upserting Employee deatails ");
                returnValue = new DataTable();
                nestedValue = new DataTable();
                await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
                {
                    var parameters = new List<SqlParameter>
                     {
                         new SqlParameter("@iId", employeeDetails.Employee.Id),
                         new SqlParameter("@sName", employeeDetails.Employee.Name),
                        new SqlParameter("@dDob", employeeDetails.Employee.Dob),
                        new SqlParameter("@sAddress", employeeDetails.Employee.Address),
                        new SqlParameter("@iCityId", employeeDetails.Employee.CityId),
                        new SqlParameter("@iCountryId", employeeDetails.Employee.CountryId),
                        new SqlParameter("@iPinCode", employeeDetails.Employee.PinCode),
                        new SqlParameter("@dDateofJoining", employeeDetails.Employee.DateofJoining),
                        new SqlParameter("@iDepartmentId", employeeDetails.Employee.DepartmentId),
                        new SqlParameter("@nPreviousSalary", employeeDetails.Employee.PreviousSalary),
                        new SqlParameter("@nCurrentSalary", employeeDetails.Employee.CurrentSalary)
                     };
                    // The employee row is written first because its returned id is needed as
                    // @iEmployeeId for every relation below.
                    returnValue = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, EmployeeScripts.UpsertEmployeeProcedure(), parameters.ToArray());
                    // Reads the new or existing id from the first reply row while still inside the
                    // transaction; an empty reply makes this indexer throw before any relation is
                    // written.
                    int empId=Convert.ToInt32(returnValue.Rows[0]["iId"]);
                    // Only a positive id means the employee was stored. Example: a reply of 12
                    // with two relations runs the relation procedure twice, both with @iEmployeeId
                    // 12, while -1 runs it zero times and is later reported as CONFLICT.
                    if (empId > 0)
                    {
                        // A null or empty relation list stores just the employee.
                        if (employeeDetails.EmployeeRelation != null && employeeDetails.EmployeeRelation.Any())
                        {
                            foreach (var relation in employeeDetails.EmployeeRelation)
                            {
                                // Each relation is linked through empId from the reply, so the
                                // relations of a newly created employee get the id just assigned.
                                var relationParameters = new List<SqlParameter>
                        {
                            new SqlParameter("@iId", relation.Id),
                            new SqlParameter("@iEmployeeId", empId),
                            new SqlParameter("@sName", relation.Name),
                            new SqlParameter("@sRelation", relation.Relation),
                            new SqlParameter("@dDob", relation.Dob)
                        };

                                // Every insert uses the callback's connection and transaction, the
                                // same ones as the employee upsert above.
                                nestedValue = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, EmployeeScripts.InsertEmployeeRelation(), relationParameters.ToArray());

                            }
                        }
                    }
                   

                });
                _logger.LogInformation("Validating Upsert result.");
                // Only the employee reply is validated; the relation results do not change the
                // response.
                return ValidateFetchResults(returnValue);

            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Method to upsert the  UpsertEmployeesDetails
        /// </summary>
        /// <param name="employeeDetails"></param>
        /// <returns></returns>
        public async Task<RepositoryResponse> UpsertEmployeesDetailsAsync(EmployeesDetails employeeDetails)
        {
            DataTable returnValue;
            try
            {
                _logger.LogInformation("Upserting Employee deatails ");
                returnValue = new DataTable();

                await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
                {
                    // Starts as a placeholder object; the branches below always replace it with
                    // either a table-valued parameter or null.
                    object attachmentTableType = new object();
                    object departmentTableType = new object();
                    // When the list is null, ?.Count yields null and null > 0 is false, so a null
                    // list and an empty list both send null.
                    if (employeeDetails.Attachments?.Count > 0)
                    {
                        attachmentTableType = Utils.ToTableValuedParameter(employeeDetails.Attachments);

                    }
                    else
                    {
                        attachmentTableType = null;
                    }
                    if (employeeDetails.DepartmentDetails?.Count > 0)
                    {
                        departmentTableType = Utils.ToTableValuedParameter(employeeDetails.DepartmentDetails);

                    }
                    else
                    {
                        departmentTableType = null;
                    }


                    // Besides the eleven employee fields, the radio and check values and both
                    // table-valued parameters go into one procedure call, so the employee, its
                    // attachments and its department links arrive together.
                    var parameters = new List<SqlParameter>
                     {
                         new SqlParameter("@iId", employeeDetails.Id),
                         new SqlParameter("@sName", employeeDetails.Name),
                        new SqlParameter("@dDob", employeeDetails.Dob),
                        new SqlParameter("@sAddress", employeeDetails.Address),
                        new SqlParameter("@iCityId", employeeDetails.CityId),
                        new SqlParameter("@iCountryId", employeeDetails.CountryId),
                        new SqlParameter("@iPinCode", employeeDetails.PinCode),
                        new SqlParameter("@dDateofJoining", employeeDetails.DateofJoining),
                        new SqlParameter("@iDepartmentId", employeeDetails.DepartmentId),
                        new SqlParameter("@nPreviousSalary", employeeDetails.PreviousSalary),
                        new SqlParameter("@nCurrentSalary", employeeDetails.CurrentSalary),
                        new SqlParameter("@iDepartmentRadio", employeeDetails.DepartmentRadio),
                        new SqlParameter("@bSingleCheck", employeeDetails.SingleCheck),
                        new SqlParameter("@t_type_EMPAttachment", attachmentTableType),
                        new SqlParameter("@t_type_EMPDepartment", departmentTableType)

                     };
                    // The reply table is checked by ValidateFetchResults with the same -1 and -2
                    // meanings as the other upserts.
                    returnValue = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, EmployeeScripts.UpsertEmployeesDetailsProcedure(), parameters.ToArray());

                });
                _logger.LogInformation("Validating Upsert result.");
                return ValidateFetchResults(returnValue);

            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Method to get the DocumentType details
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public async Task<DataTable> GetDocumentTypeAsync(string search)
        {
            DataTable documentType;
            try
            {
                _logger.LogInformation("Fetching DocumentType details ");
                documentType = new DataTable();
                await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
                {
                    // The search text goes unchanged as @search; any filtering is left to the
                    // procedure.
                    var parameters = new List<SqlParameter>
                    {
                        new SqlParameter("@search", search)
                    };
                    documentType = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, EmployeeScripts.GetDocumentTypeProcedure(), parameters.ToArray());

                });
                return documentType;

            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Method to UploadFilesAsync
        /// </summary>
        /// <param name="masterId"></param>
        /// <param name="files"></param>
        /// <returns></returns>
        public async Task<bool> UploadFilesAsync(int masterId, Dictionary<string, byte[]> files)
        {
            try
            {
                // A null or empty dictionary is rejected before any directory is created.
                if (files == null || files.Count == 0)
                {
                    throw new ArgumentException("No files provided.");
                }

                // The master id is appended to the setting with no separator added, so the setting
                // must end in one: a setting of files/ with master 7 gives files/7, while files
                // gives files7.
                var directoryPath = _configuration.GetSection("EmployeeApiFilePath").Value;
                directoryPath += masterId.ToString();
                // CreateDirectory does nothing when the folder already exists, so repeated uploads
                // for one master share the same folder.
                Directory.CreateDirectory(directoryPath);
                // Turns the folder into an absolute path ending in exactly one separator, so the
                // prefix check below cannot match a sibling folder such as 70 when the folder is
                // 7.
                var baseFullPath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(directoryPath)) + Path.DirectorySeparatorChar;

                foreach (var file in files)
                {
                    var filename = file.Key;
                    var fileContent = file.Value;

                    // Resolving the combined path collapses segments such as ..; when the key is a
                    // rooted path, Path.Combine returns the key itself.
                    var filePath = Path.GetFullPath(Path.Combine(baseFullPath, filename));
                    // Example: with folder files/7/, a key of ../8/a.pdf resolves to
                    // files/8/a.pdf, fails this ordinal prefix test and ends the whole call with
                    // an ArgumentException.
                    if (!filePath.StartsWith(baseFullPath, StringComparison.Ordinal))
                    {
                        throw new ArgumentException($"The file name {filename} is not valid.");
                    }

                    // An existing file stops the loop with an IOException; files written earlier
                    // in the same call stay on disk.
                    if (File.Exists(filePath))
                    {
                        throw new IOException($"The file {filename} already exists.");
                    }

                    // FileMode.CreateNew also refuses a file that another upload wrote after the
                    // existence check above, so no file is ever replaced.
                    using (var fileStream = new FileStream(filePath, FileMode.CreateNew))
                    {
                        await fileStream.WriteAsync(fileContent, 0, fileContent.Length);
                    }
                }
                // Returns true only when every file has been written; each failure surfaces as an
                // exception rather than as false.
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Method to GetEmployeesDetailsAsync
        /// </summary>
        /// <param name="masterId"></param>
        /// <param name="employeeId"></param>
        /// <returns></returns>
        public async Task<DataSet> GetEmployeesDetailsAsync(int masterId, int employeeId)
        {
            DataSet employee;
            try
            {
                // Uses a different setting from the upload folder; the master id and a trailing
                // slash are appended, and the procedure receives that path as @sPath.
                var path = _configuration.GetSection("GetEmployeeApiFilePath").Value;
                path = path + masterId + "/";
                employee = new DataSet();
                await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
                {
                    var parameters = new List<SqlParameter>
                    {
                        new SqlParameter("@iMaster", masterId),
                        new SqlParameter("@iId", employeeId),
                        new SqlParameter("@sPath",path)

                    };
                    // Fetches a DataSet rather than a single table, so every result set the
                    // procedure returns reaches the caller.
                    employee = _commonEntityService.ExecuteAndFetchDataset(connection, transaction, EmployeeScripts.GetEmployeesDetailsProcedure(), parameters.ToArray());

                });
                return employee;

            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Reads through GetAllEntitiesAsync with plain SQL text, outside the transaction callback
        /// and without the logging and rethrow used elsewhere.
        /// </summary>
        public async Task<IEnumerable<Employee>> GetAllEmployees()
        {
            return await _commonEntityService.GetAllEntitiesAsync<Employee>(EmployeeScripts.GetEmployeeSql());
        }

        public async Task<IEnumerable<EmployeeRelation>> GetEmployeeRelation()
        {
            return await _commonEntityService.GetAllEntitiesAsync<EmployeeRelation>(EmployeeScripts.GetEmployeeRelationSql());
        }

        /// <summary>
        /// Method to validate fetch resulr
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static RepositoryResponse ValidateFetchResults(DataTable data)
        {
            string? errorMessage = null;
            var errorType = ErrorType.NONE;

            // A null table gives a null response, so callers must check for null before reading
            // ErrorType.
            if (data == null)
            {
                return null;
            }

            // Only the iId of the first row is inspected; a table with no rows makes this indexer
            // throw.
            var returnValue = Convert.ToInt32(data.Rows[0]["iId"]);
            // Example: -2 gives INVALID, -1 gives CONFLICT, and any other value such as 12 leaves
            // NONE with a null message.
            switch (returnValue)
            {
                case -2:
                    errorType = ErrorType.INVALID;
                    errorMessage = $"The employee ID does not exist.";
                    break;



                case -1:
                    errorType = ErrorType.CONFLICT;
                    errorMessage = "Employee already exist.";
                    break;


            }

            // Data always carries the full reply table, so after a successful upsert a caller can
            // read the stored id from it.
            return new RepositoryResponse
            {
                Data = data,
                ErrorType = errorType,
                ErrorMessage = errorMessage
            };
        }
    }
}
