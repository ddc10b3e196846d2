using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Ixtenex.Security.WebApi.Enums;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Models.ApiResponse;
using Ixtenex.Security.WebApi.Services;
using System.ComponentModel.DataAnnotations;

namespace Ixtenex.Security.WebApi.Controllers;

/// <summary>
/// Controller for employee CRUD operations
/// </summary>

[ApiController]
[Route("[controller]")]
public class EmployeeController : ControllerBase
{
    /// <summary>
    /// Every action except those for employee details follows the same pattern: the service returns
    /// a status object or data, and this controller only maps it to HTTP codes.
    /// </summary>
    private readonly IEmployeeService _employeeService;
    private readonly ILogger<EmployeeController> _logger;

    /// <summary>
    /// Constructor that takes injected IEmployeeService and Logger
    /// </summary>
    public EmployeeController(ILogger<EmployeeController> logger, IEmployeeService employeeService)
    {
        _logger = logger;
        _employeeService = employeeService;
    }

    /// <summary>
    /// Insert or update an employee
    /// </summary>
    /// <param name="employee"></param>
    /// <returns>JSON of the upserted employee</returns>
    [Authorize] //Ensures only authenticated users can access the method  

    [HttpPost("UpsertEmployee")]
    public async Task<IActionResult> UpsertEmployee([FromBody] Employee employee)
    {
        try
        {

            //insert/update to the database by calling stored procedures of the underlying class and call method of repository
            var status = await _employeeService.UpsertEmployee(employee);

            //returning content along with Created status i.e., 201-object successfully created
            if (status.ErrorType == ErrorType.CONFLICT)
            {
                // Only CONFLICT and INVALID are mapped to 409 and 400. Any other ErrorType falls
                // through to the 201 response.
                return Conflict(ApiResponse.Failure(status.ErrorType, status.ErrorMessage));
            }
            else if (status.ErrorType == ErrorType.INVALID)
            {
                return BadRequest(ApiResponse.Failure(status.ErrorType, status.ErrorMessage));
            }
            return CreatedAtAction(nameof(UpsertEmployee), ApiResponse.Created("Employee Upserted", status.Data));
        }
        catch (Exception ex)
        {

            _logger.LogError($"Upserting Employee Failed {ex}");
            return Problem(detail: ex.Message);//returns 500-internal server error
        }
    }

    /// <summary>
    /// Get the list of employees
    /// </summary>
    /// <returns>JSON of employees list</returns>
    [Authorize] //Ensures only authenticated users can access the method  

    [HttpGet("GetEmployees")]
    public async Task<IActionResult> GetEmployees()
    {
        try
        {
            //Fetch the employees data from the database by calling stored procedures of the underlying class and call method of repository   
            var employees = await _employeeService.GetEmployees();
            //If no matching records found return not found status -404
            if (employees is null)
            {
                // This is reached only for a null result. A non-null empty list skips it and
                // returns 200 with an empty payload.
                return NotFound(Models.ApiResponse.ApiResponse.NotFound());
            }
            //returning content along with OK status 200-object successfully returned from the server
            return Ok(Models.ApiResponse.ApiResponse.Success(employees));

        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Employees Details Failed {ex}");
            return Problem(detail: ex.Message);//returns 500-internal server error
        }
    }

    /// <summary>
    /// Get the employee details based on employee id
    /// </summary>
    /// <param name="id"></param>
    /// <returns>Json of Employee</returns>
    [Authorize] //Ensures only authenticated users can access the method  

    [HttpGet("GetEmployeebyId")]
    public async Task<IActionResult> GetEmployeebyId([Required] int id)
    {
        try
        {
            //Fetch the employee data from the database based on id by calling stored procedures of the underlying class and call method of repository   

            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            var employee = await _employeeService.GetEmployeebyId(id);

            //If no matching records found return not found status -404
            if (employee is null)
            {
                return NotFound(ApiResponse.NotFound());
            }
            //returning content along with OK status 200-object successfully returned from the server
            return Ok(ApiResponse.Success(employee));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Employees Details Failed {ex}");
            return Problem(detail: ex.Message);//returns 500-internal server error
        }
    }

    /// <summary>
    /// Upserts the details record through the service and uses the same conflict, invalid and
    /// created mapping as UpsertEmployee.
    /// </summary>
    [Authorize] //Ensures only authenticated users can access the method  

    [HttpPost("UpsertEmployeesDetails")]
    public async Task<IActionResult> UpsertEmployeesDetails([FromBody] EmployeesDetails employee)
    {
        try
        {

            //insert/update to the database by calling stored procedures of the underlying class and call method of repository
            var status = await _employeeService.UpsertEmployeesDetailsAsync(employee);

            //returning content along with Created status i.e., 201-object successfully created
            if (status.ErrorType == ErrorType.CONFLICT)
            {
                return Conflict(ApiResponse.Failure(status.ErrorType, status.ErrorMessage));
            }
            else if (status.ErrorType == ErrorType.INVALID)
            {
                return BadRequest(ApiResponse.Failure(status.ErrorType, status.ErrorMessage));
            }
            return CreatedAtAction(nameof(UpsertEmployee), ApiResponse.Created("Employee Upserted", status.Data));
        }
        catch (Exception ex)
        {

            _logger.LogError($"Upserting Employee Failed {ex}");
            return Problem(detail: ex.Message);//returns 500-internal server error
        }
    }

    /// <summary>
    /// Looks up document types, optionally filtered by search. A null result gives 404, and any
    /// other result gives 200.
    /// </summary>
    [Authorize]
    [HttpGet("GetDocumentType")]
    public async Task<IActionResult> GetDocumentType([FromQuery] string search = "")
    {
        try
        {
            //Fetch the document types from the database by calling stored procedures of the underlying class and call method of repository   
            var documentTypes = await _employeeService.GetDocumentTypeAsync(search);
            //If no matching records found return not found status -404
            if (documentTypes is null)
            {
                return NotFound(Models.ApiResponse.ApiResponse.NotFound());
            }
            //returning content along with OK status 200-object successfully returned from the server
            return Ok(Models.ApiResponse.ApiResponse.Success(documentTypes));

        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Document Type Failed {ex}");
            return Problem(detail: ex.Message);//returns 500-internal server error
        }
    }


    [Authorize] //Ensures only authenticated users can access the method  

    [HttpPost("UploadFiles")]
    public async Task<IActionResult> UploadBulkFiles(int masterId, List<IFormFile> files)
    {
        try
        {
            // The range check runs before any file is read, so a bad masterId is rejected without
            // buffering uploads. Any value from the smallest to the largest Masters member,
            // inclusive, passes. For example, if the members span 1 to 3, then 0 and 4 get 400.
            if (masterId > (int)Enum.GetValues<Masters>().Max() || masterId < (int)Enum.GetValues<Masters>().Min())
            {
                return BadRequest(ApiResponse.Failure(ErrorType.INVALID, "Enter Valid MasterId."));
            }

            // Both a missing list and an empty list are rejected here, before the dictionary is
            // built.
            if (files == null || files.Count == 0)
            {
                return BadRequest("No files were provided");
            }

            // Keyed by file name, each entry holding the whole file in memory. The service
            // receives only names and bytes, not the form files.
            var filesDictionary = new Dictionary<string, byte[]>();

            foreach (var file in files)
            {
                // Null and zero-length entries are skipped silently. If every entry is skipped,
                // the service still gets called with an empty dictionary.
                if (file != null && file.Length > 0)
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        await file.CopyToAsync(stream);
                        var fileBytes = stream.ToArray();
                        // Add throws ArgumentException on a second file with the same name. The
                        // outer catch turns that into a 500 problem response, and nothing is
                        // uploaded.
                        filesDictionary.Add(file.FileName, fileBytes);
                    }
                }
            }

            // Call service to upload the file
            var status = await _employeeService.UploadFilesAsync(masterId, filesDictionary);

            // Check the result of the upload
            if (status)
            {
                _logger.LogInformation("All files uploaded successfully");
                return Ok("All files uploaded successfully");
            }
            else
            {
                _logger.LogError("Failed to upload one or more files");
                // The service reports only one boolean, so a partial failure cannot be told apart
                // from a total one here.
                return StatusCode(StatusCodes.Status500InternalServerError, "Failed to upload one or more files");
            }
        }
        catch (Exception ex)
        {
            // Log the exception and return a problem response
            _logger.LogError(ex, "An error occurred while processing the file upload request");
            return Problem(detail: ex.Message);
        }
    }

    /// <summary>
    /// Get the employee details based on master id and employee id
    /// </summary>
    /// <param name="masterId"></param>
    /// <param name="employeeId"></param>
    /// <returns>Json of Employee</returns>
    [Authorize] //Ensures only authenticated users can access the method  

    [HttpGet("GetEmployeesDetails")]
    public async Task<IActionResult> GetEmployeesDetails(int masterId, int employeeId)
    {
        try
        {
            // Same inclusive Masters range check as UploadBulkFiles, done before the database
            // call.
            if (masterId > (int)Enum.GetValues<Masters>().Max() || masterId < (int)Enum.GetValues<Masters>().Min())
            {
                return BadRequest(ApiResponse.Failure(ErrorType.INVALID, "Enter Valid MasterId."));
            }
            //Fetch the employee data from the database based on id by calling stored procedures of the underlying class and call method of repository   
            var employee = await _employeeService.GetEmployeesDetailsAsync(masterId, employeeId);

            //If no matching records found return not found status -404
            if (employee is null)
            {
                return NotFound(ApiResponse.NotFound());
            }
            // The result counts as found as soon as any table has at least one row. The loop stops
            // at that table.
            bool hasValidData = true;

            foreach (System.Data.DataTable table in employee.Tables)
            {
                if (table != null && table.Rows.Count > 0)
                {
                    hasValidData = true;
                    break;
                }
                // Reached only when the current table is null or empty. A later non-empty table
                // still sets the flag back to true and breaks.
                hasValidData = false;
            }

            // A result whose tables are all empty is answered with 404, the same as a null result.
            if (!hasValidData)
            {
                return NotFound(ApiResponse.NotFound());
            }

            //returning content along with OK status 200-object successfully returned from the server
            return Ok(ApiResponse.Success(employee));
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Unable to fetch Employee Details");
            return Problem(detail: ex.Message);//returns 500-internal server error
        }
    }
}
