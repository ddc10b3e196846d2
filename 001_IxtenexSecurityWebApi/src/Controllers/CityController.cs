/*
 * Exposes three authorized city endpoints that pass work to ICityService and wrap its results in
 * the non-generic ApiResponse envelope. UpsertCity turns the RepositoryResponse error type into
 * 409 or 400 and otherwise answers 201. The two reads answer 404 for a null DataTable and 200 for
 * anything else. Every action catches any exception, logs it with its full text and returns a
 * problem response that carries only the exception message.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Ixtenex.Security.WebApi.Enums;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Models.ApiResponse;
using Ixtenex.Security.WebApi.Services;
using System.ComponentModel.DataAnnotations;

namespace Ixtenex.Security.WebApi.Controllers;

[ApiController]
[Route("[controller]")]
public class CityController(ILogger<CityController> logger, ICityService cityService) : ControllerBase
{
    private readonly ICityService _cityService = cityService;
    private readonly ILogger<CityController> _logger = logger;

    [Authorize]
    [HttpPost("UpsertCity")]
    public async Task<IActionResult> UpsertCity([FromBody] City city)
    {
        try
        {
            // The service reports expected failures through ErrorType instead of throwing, so the
            // checks below decide the HTTP status and only unexpected errors reach the catch.
            RepositoryResponse _repositoryResponse = await _cityService.UpsertCity(city);

            // CONFLICT is tested before INVALID, and any other ErrorType value falls through to
            // the 201 branch, so a new error type added to the enum would be reported as success
            // unless it is handled here.
            if (_repositoryResponse.ErrorType == ErrorType.CONFLICT)
            {
                return Conflict(ApiResponse.Failure(_repositoryResponse.ErrorType, _repositoryResponse.ErrorMessage));
            }

            if (_repositoryResponse.ErrorType == ErrorType.INVALID)
            {
                return BadRequest(ApiResponse.Failure(_repositoryResponse.ErrorType, _repositoryResponse.ErrorMessage));
            }

            ApiResponse apiResponse = ApiResponse.Created("City Upserted", _repositoryResponse.Data);
            // No route values are given, so the Location header names this same UpsertCity action,
            // and the envelope with the repository's Data is sent as the body.
            return CreatedAtAction(nameof(UpsertCity), apiResponse);
        }
        catch (Exception ex)
        {
            _logger.LogError($"Upserting City Failed {ex}");
            return Problem(ex.Message);
        }
    }

    [Authorize]
    [HttpGet("GetCities")]
    public async Task<IActionResult> GetCities([FromQuery] string search = "")
    {
        try
        {
            // An omitted search query binds to the empty-string default, and that value is passed
            // on unchanged.
            System.Data.DataTable? _data = await _cityService.GetCities(search);
            // Only null maps to 404; a table with zero rows is not null and still returns 200 with
            // an empty result.
            if (_data == null)
            {
                return NotFound(ApiResponse.NotFound(null));
            }
            else
            {
                return Ok(ApiResponse.Success(_data));
            }
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Cities Failed {ex}");
            return Problem(ex.Message);
        }
    }

    [Authorize]
    [HttpGet("GetCitybyId")]
    public async Task<IActionResult> GetCitybyId([Required] int id)
    {
        try
        {
            // Check if the model state is valid
            if (!ModelState.IsValid)
            {
                // The response body here is the raw ModelState, not the ApiResponse envelope used
                // by the other branches.
                return BadRequest(ModelState);
            }

            System.Data.DataTable? _data = await _cityService.GetCitybyId(id);
            if (_data == null)
            {
                return NotFound(ApiResponse.NotFound(null));
            }
            else
            {
                return Ok(ApiResponse.Success(_data));
            }
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting City Details Failed {ex}");
            return Problem(ex.Message);
        }
    }
}
