/*
 * Returns the field details for one master kind chosen by the Masters enum, delegating to the
 * master field service. A null result becomes 404, a success is wrapped by ApiResponse.Success,
 * and failures are logged and returned as a problem response.
 */
using Microsoft.AspNetCore.Mvc;
using Ixtenex.Security.WebApi.Enums;
using Ixtenex.Security.WebApi.Models.ApiResponse;
using Ixtenex.Security.WebApi.Services;

namespace Ixtenex.Security.WebApi.Controllers;

[ApiController]
[Route("[controller]")]
public class MasterFieldController: ControllerBase
{
    private readonly IMasterFieldService _masterFieldService;
    private readonly ILogger<MasterFieldController> _logger;

    public MasterFieldController(ILogger<MasterFieldController> logger, IMasterFieldService masterFieldService)
    {
        _logger = logger;
        _masterFieldService = masterFieldService;
    }

    /// <summary>
    /// The enum parameter is a simple type, so the API controller binds it from the query string.
    /// </summary>
    [HttpGet("GetMastersFields")]
    public async Task<IActionResult> GetMastersFields(Masters master)
    {
        try
        {
            var response = await _masterFieldService.GetMastersField(master);
            if (response == null)
            {
                return NotFound(ApiResponse.NotFound());
            }
            return Ok(ApiResponse.Success(response));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Field Details for master Failed {ex}");
            return Problem(ex.Message);
        }
    }

}
