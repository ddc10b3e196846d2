using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Ixtenex.Security.WebApi.Enums;
using Ixtenex.Security.WebApi.Models.ApiResponse;

namespace Ixtenex.Security.WebApi.Controllers;

[ApiController] 
[Route("[controller]")]
public class ResponseTestController: ControllerBase
{
    [Authorize]
    [HttpGet("GetData")]
    public async Task<IActionResult> OKResponse()
    {
        var response = ApiResponse.Success("Summury Details");
        return Ok(response);
    }

    [Authorize]
    [HttpGet("Delete")]
    public async Task<IActionResult> DeletedResponse()
    {
        var response = ApiResponse.Delete("Deleted message");
        return Ok(response);
    }

    [Authorize]
    [HttpGet("Created")]
    public async Task<IActionResult> CreatedResponse()
    {
        var response = ApiResponse.Created("Upserted Message", "Upserted deatails");
        return CreatedAtAction("CreatedResponse", response);
    }

    [Authorize]
    [HttpGet("BadRequest")]
    public async Task<IActionResult> BadRequestResponse()
    {
        var response = ApiResponse.BadRequest("BadRequest message");
        return BadRequest(response);
    }

    [Authorize]
    [HttpGet("NotFound")]
    public async Task<IActionResult> NotFoundResponse()
    {
        var response = ApiResponse.NotFound("NotFound message");
        return NotFound(response);
    }

    [Authorize]
    [HttpGet("Conflict")]
    public async Task<IActionResult> ConflictResponse()
    {
        var response = ApiResponse.Failure(ErrorType.CONFLICT, "Conflicted message");
        return Conflict(response);
    }


    [Authorize]
    [HttpGet("InternalServerError")]
    public async Task<IActionResult> ISEResponse()
    {
        try
        {
            throw new InvalidDataException("blablabla");
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }
}
