using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Ixtenex.Security.WebApi.Enums;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Models.ApiResponse;
using Ixtenex.Security.WebApi.Services;
using System.ComponentModel.DataAnnotations;

namespace Ixtenex.Security.WebApi.Controllers;

/// <summary>
/// Controller for department CRUD operations
/// </summary>

[ApiController]
[Route("[controller]")]
public class DepartmentController : ControllerBase
{
    /// <summary>
    /// The service does the persistence. This controller only turns its results into HTTP status
    /// codes and ApiResponse bodies.
    /// </summary>
    private readonly IDepartmentService _departmentService;
    private readonly ILogger<DepartmentController> _logger;

    /// <summary>
    /// Constructor that takes injected IDepartmentService and Logger
    /// </summary>
    public DepartmentController(ILogger<DepartmentController> logger, IDepartmentService departmentService)
    {
        _logger = logger;
        _departmentService = departmentService;
    }

    /// <summary>
    /// Insert or update a department
    /// </summary>
    /// <param name="department"></param>
    /// <returns>JSON of the upserted department</returns>
    [Authorize] //Ensures only authenticated users can access the method  

    [HttpPost("UpsertDepartment")]
    public async Task<IActionResult> UpsertDepartment([FromBody] Department department)
    {
        // Only CONFLICT and INVALID are mapped to 409 and 400. Any other ErrorType falls through
        // to the 201 response.
        try
        {

            //insert/update to the database by calling stored procedures of the underlying class and call method of repository
            var status = await _departmentService.UpsertDepartment(department);

            //returning content along with Created status i.e., 201-object successfully created
            if (status.ErrorType == ErrorType.CONFLICT)
            {
                return Conflict(ApiResponse.Failure(status.ErrorType, status.ErrorMessage));
            }
            else if (status.ErrorType == ErrorType.INVALID)
            {
                return BadRequest(ApiResponse.Failure(status.ErrorType, status.ErrorMessage));
            }
            // No route values are passed, so the Location header points back at the upsert route
            // itself rather than at a lookup by id.
            return CreatedAtAction(nameof(UpsertDepartment), ApiResponse.Created("Department Upserted", status.Data));
        }
        catch (Exception ex)
        {

            // The interpolated exception writes its full ToString text, including the stack trace,
            // into the log message.
            _logger.LogError($"Upserting Department Failed {ex}");
            // Problem with no status code yields a 500 whose detail carries the exception message.
            return Problem(detail: ex.Message);//returns 500-internal server error
        }
    }

    /// <summary>
    /// Get the list of departments with/without search string
    /// </summary>
    /// <param name="search"></param> optional
    /// <returns>JSON of departments list</returns>
    [Authorize] //Ensures only authenticated users can access the method  

    [HttpGet("GetDepartment")]
    public async Task<IActionResult> GetDepartments([FromQuery] string search = "")
    {
        try
        {
            //Fetch the departments data from the database by calling stored procedures of the underlying class and call method of repository   
            var departments = await _departmentService.GetDepartment(search);
            //If no matching records found return not found status -404
            if (departments is null)
            {
                // This is reached only for a null result. A non-null empty list skips it and
                // returns 200 with an empty payload.
                return NotFound(Models.ApiResponse.ApiResponse.NotFound());
            }
            //returning content along with OK status 200-object successfully returned from the server
            return Ok(Models.ApiResponse.ApiResponse.Success(departments));

        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Departments Failed {ex}");
            return Problem(detail: ex.Message);//returns 500-internal server error
        }
    }

    /// <summary>
    /// Get the department details based on department id
    /// </summary>
    /// <param name="id"></param>
    /// <returns>Json of Department</returns>
    [Authorize] //Ensures only authenticated users can access the method  

    [HttpGet("GetDepartmentbyId")]
    public async Task<IActionResult> GetDepartmentbyId([Required] int id)
    {
        try
        {
            //Fetch the department data from the database based on id by calling stored procedures of the underlying class and call method of repository   

            if (!ModelState.IsValid)
            {
                // Returns the model state errors as the 400 body before the service is called.
                return BadRequest(ModelState);
            }
            var department = await _departmentService.GetDepartmentbyId(id);

            //If no matching records found return not found status -404
            if (department is null)
            {
                return NotFound(ApiResponse.NotFound());
            }
            //returning content along with OK status 200-object successfully returned from the server
            return Ok(ApiResponse.Success(department));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Department Failed {ex}");
            return Problem(detail: ex.Message);//returns 500-internal server error
        }
    }
}
