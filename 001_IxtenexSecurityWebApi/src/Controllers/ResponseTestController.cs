/*
 * Returns fixed sample payloads so a client can see each response shape the API produces: success,
 * delete, created, bad request, not found, conflict and internal error. Every action requires an
 * authenticated caller and touches no service or data. Each method is async but awaits nothing, so
 * it finishes synchronously.
 */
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
        return Ok(ApiResponse.Success("Summury Details"));
    }

    [Authorize]
    [HttpGet("Delete")]
    public async Task<IActionResult> DeletedResponse()
    {
        return Ok(ApiResponse.Delete("Deleted message"));
    }

    [Authorize]
    [HttpGet("Created")]
    public async Task<IActionResult> CreatedResponse()
    {
        // Produces 201 with a Location header generated for this same action, together with a
        // message and detail payload.
        return CreatedAtAction("CreatedResponse", ApiResponse.Created("Upserted Message", "Upserted deatails"));
    }

    [Authorize]
    [HttpGet("BadRequest")]
    public async Task<IActionResult> BadRequestResponse()
    {
        return BadRequest(ApiResponse.BadRequest("BadRequest message"));
    }

    [Authorize]
    [HttpGet("NotFound")]
    public async Task<IActionResult> NotFoundResponse()
    {
        return NotFound(ApiResponse.NotFound("NotFound message"));
    }

    [Authorize]
    [HttpGet("Conflict")]
    public async Task<IActionResult> ConflictResponse()
    {
        return Conflict(ApiResponse.Failure(ErrorType.CONFLICT, "Conflicted message"));
    }


    [Authorize]
    [HttpGet("InternalServerError")]
    public async Task<IActionResult> ISEResponse()
    {
        try
        {
            // Throws and catches at once so the response is built by the same Problem path the
            // real controllers use for unexpected exceptions.
            throw new InvalidDataException("blablabla");
        }
        catch (Exception ex)
        {
            return Problem(ex.Message);
        }
    }
}
