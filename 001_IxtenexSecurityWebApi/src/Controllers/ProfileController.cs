/*
 * Serves authorized profile endpoints: summary, menu data, the actions for a menu, details for one
 * profile, insert-or-update, and delete. Every action passes its arguments straight to the profile
 * service and maps the result onto an HTTP status. Reads treat null as 404, upsert inspects the
 * returned string, and delete inspects a boolean. Any exception is logged with full detail and
 * returned as a problem response that carries only its message.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Models.ApiResponse;
using Ixtenex.Security.WebApi.Services;

namespace Ixtenex.Security.WebApi.Controllers;

[Route("[controller]")]
[ApiController]
public class ProfileController : ControllerBase
{
    private readonly IProfileService _profileService;
    private readonly ILogger<ProfileController> _logger;

    public ProfileController(ILogger<ProfileController> logger, IProfileService profileService)
    {
        _logger = logger;
        _profileService = profileService;
    }

    /// <summary>
    /// Every action in this controller requires an authenticated caller through [Authorize].
    /// </summary>
    [HttpGet("GetProfileSummary")]
    [Authorize]
    public async Task<IActionResult> GetProfileSummary()
    {
        try
        {
            var response = await _profileService.GetProfileSummary();
            if (response == null)
            {
                return NotFound(ApiResponse.NotFound());
            }
            return Ok(ApiResponse.Success(response));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Profile Summary Failed {ex}");
            return Problem(ex.Message);
        }
    }

    [HttpGet("GetActions")]
    [Authorize]
    public async Task<IActionResult> GetActions(int menuId)
    {
        try
        {
            var response = await _profileService.GetActions(menuId);
            if (response == null)
            {
                return NotFound(ApiResponse.NotFound());
            }
            return Ok(ApiResponse.Success(response));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Actions Failed {ex}");
            return Problem(ex.Message);
        }
    }


    [HttpGet("GetMenuData")]
    [Authorize]
    public async Task<IActionResult> GetMenuData()
    {
        try
        {
            
            var response = await _profileService.GetMenuData();
            if (response == null)
            {
                return NotFound(ApiResponse.NotFound());
            }
            return Ok(ApiResponse.Success(response));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Menu Data Failed {ex}");
            return Problem(ex.Message);
        }
    }



    [HttpPost("UpsertProfile")]
    [Authorize]
    public async Task<IActionResult> UpsertProfile(int profileId, string profileName, List<SelectedMenuActionTableType> menuAction)
    {
        try
        {
            var response = await _profileService.UpsertProfile(profileId, profileName, menuAction);
            // The service reports its outcome as text, and an exact "Exists" is a name clash. It
            // is tested first, so it becomes 409 even though the later substring checks might also
            // match.
            if (response.Equals("Exists"))
            {
                return Conflict(ApiResponse.Failure(Enums.ErrorType.CONFLICT, "Profile name already exists."));
            }
            // Any other result containing "Failed" or "Invalid" becomes 400, and the service's own
            // text is used as the error message.
            if (response.Contains("Failed") || response.Contains("Invalid"))
            {
                return BadRequest(ApiResponse.Failure(Enums.ErrorType.INVALID, response));
            }
            // Any other string is taken as success and returned as 201 with the service's text as
            // payload. The Location header is generated for this same action.
            return CreatedAtAction("UpsertProfile", ApiResponse.Created(response));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Upsert Failed {ex}");
            return Problem(ex.Message);
        }
    }


    [HttpGet("GetProfileDetails")]
    [Authorize]
    public async Task<IActionResult> GetProfileDetails(int profileId)
    {
        try
        {
            var response = await _profileService.GetProfileDetails(profileId);
            if (response == null)
            {
                return NotFound(ApiResponse.NotFound());
            }
            return Ok(ApiResponse.Success(response));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Profile Details Failed {ex}");
            return Problem(ex.Message);
        }
    }


    [HttpDelete("DeleteProfile")]
    [Authorize]
    public async Task<IActionResult> DeleteProfile(string profileId)
    {
        try
        {
            var response = await _profileService.DeleteProfile(profileId);
            // Only a true result counts as a deletion. False becomes 404, so the client cannot
            // tell a missing profile from a delete that did nothing.
            if(response == true){
                return Ok(ApiResponse.Delete("Profile successfully deleted."));
            }
            return NotFound(ApiResponse.NotFound());
        }
        catch (Exception ex)
        {
            _logger.LogError($"Deleting Profile Failed {ex}");
            return Problem(ex.Message);
        }
    }
}
