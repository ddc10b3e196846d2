using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Ixtenex.Security.WebApi.Enums;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Models.ApiResponse;
using Ixtenex.Security.WebApi.Services;
using System.ComponentModel.DataAnnotations;

namespace Ixtenex.Security.WebApi.Controllers;

/// <summary>
/// Controller for country CRUD operations
/// </summary>

[ApiController]
[Route("[controller]")]
public class CountryController : ControllerBase
{
    /// <summary>
    /// The service does the persistence. This controller only turns its results into HTTP status
    /// codes and ApiResponse bodies.
    /// </summary>
    private readonly ICountryService _countryService;
    private readonly ILogger<CountryController> _logger;

    /// <summary>
    /// Constructor that takes injected ICountryService and Logger
    /// </summary>
    public CountryController(ILogger<CountryController> logger, ICountryService countryService)
    {
        _logger = logger;
        _countryService = countryService;
    }


    /// <summary>
    /// Insert or update a country
    /// </summary>
    /// <param name="country"></param>
    /// <returns>JSON of the upserted country</returns>
    [Authorize] //Ensures only authenticated users can access the method  

    [HttpPost("UpsertCountry")]
    public async Task<IActionResult> UpsertCountry([FromBody] Country country)
    {
        // Only CONFLICT and INVALID are mapped to 409 and 400. Any other ErrorType falls through
        // to the 201 response.
        try
        {

            //insert/update to the database by calling stored procedures of the underlying class and call method of repository
            var status = await _countryService.UpsertCountry(country);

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
            return CreatedAtAction(nameof(UpsertCountry), ApiResponse.Created("Country Upserted", status.Data));
        }
        catch (Exception ex)
        {

            // The interpolated exception writes its full ToString text, including the stack trace,
            // into the log message.
            _logger.LogError($"Upserting Country Failed {ex}");
            // Problem with no status code yields a 500 whose detail carries the exception message.
            return Problem(detail: ex.Message);//returns 500-internal server error
        }
    }

    /// <summary>
    /// Get the list of countries with/without search string
    /// </summary>
    /// <param name="search"></param> optional
    /// <returns>JSON of countries list</returns>
    [Authorize] //Ensures only authenticated users can access the method  

    [HttpGet("GetCountry")]
    public async Task<IActionResult> GetCountries([FromQuery] string search = "")
    {
        try
        {
            //Fetch the countries data from the database by calling stored procedures of the underlying class and call method of repository   
            var countries = await _countryService.GetCountry(search);
            //If no matching records found return not found status -404
            if (countries is null)
            {
                // This is reached only for a null result. A non-null empty list skips it and
                // returns 200 with an empty payload.
                return NotFound(Models.ApiResponse.ApiResponse.NotFound());
            }
            //returning content along with OK status 200-object successfully returned from the server
            return Ok(Models.ApiResponse.ApiResponse.Success(countries));

        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Countries Failed {ex}");
            return Problem(detail: ex.Message);//returns 500-internal server error
        }
    }

    /// <summary>
    /// Get the country details based on country id
    /// </summary>
    /// <param name="id"></param>
    /// <returns>Json of Country</returns>
    [Authorize] //Ensures only authenticated users can access the method  

    [HttpGet("GetCountrybyId")]
    public async Task<IActionResult> GetCountrybyId([Required] int id)
    {
        try
        {
            //Fetch the country data from the database based on id by calling stored procedures of the underlying class and call method of repository   

            if (!ModelState.IsValid)
            {
                // Returns the model state errors as the 400 body before the service is called.
                return BadRequest(ModelState);
            }
            var country = await _countryService.GetCountrybyId(id);

            //If no matching records found return not found status -404
            if (country is null)
            {
                return NotFound(ApiResponse.NotFound());
            }
            //returning content along with OK status 200-object successfully returned from the server
            return Ok(ApiResponse.Success(country));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Country Failed {ex}");
            return Problem(detail: ex.Message);//returns 500-internal server error
        }
    }
}
