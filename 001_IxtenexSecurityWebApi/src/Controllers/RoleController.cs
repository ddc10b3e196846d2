/*
 * Serves authorized role endpoints. These cover role summaries, the profiles available to or
 * attached to a role, role details, the actions of a menu under a profile, master lists and their
 * data, entry restrictions, transaction rights, upsert and delete. The read actions share one
 * pattern: call the role service, turn null into 404, wrap anything else with ApiResponse.Success,
 * and log exceptions before returning a problem response. Upsert and delete return an object
 * carrying an ErrorType, and CONFLICT is the only value this controller turns into an error
 * status.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Models.ApiResponse;
using Ixtenex.Security.WebApi.Services;

namespace Ixtenex.Security.WebApi.Controllers;

[Route("[controller]")]
[ApiController]
public class RoleController : ControllerBase
{
    private readonly IRoleService _roleService;
    private readonly ILogger<RoleController> _logger;

    public RoleController(IRoleService roleService,ILogger<RoleController> logger)
    {
        _roleService = roleService;
        _logger = logger;
    }

    [HttpGet("GetRoleSummary")]
    [Authorize]
    public async Task<IActionResult> GetRoleSummary()
    {
        try
        {
            var response = await _roleService.GetRoleSummary();
            if (response == null)
            {
                return NotFound(ApiResponse.NotFound());
            }
            return Ok(ApiResponse.Success(response));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Role Summary Failed {ex}");
            return Problem(ex.Message);
        }
    }

    /// <summary>
    /// GetProfiles and GetRoleProfiles take the same roleId but call different service methods. The
    /// route for the second is GetRoleProfile, singular.
    /// </summary>
    [HttpGet("GetProfiles")]
    [Authorize]
    public async Task<IActionResult> GetProfiles(int roleId)
    {
        try
        {
            var response = await _roleService.GetProfiles(roleId);
            if (response == null)
            {
                return NotFound(ApiResponse.NotFound());
            }
            return Ok(ApiResponse.Success(response));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Profiles Failed {ex}");
            return Problem(ex.Message);
        }
    }

    [HttpGet("GetRoleProfile")]
    [Authorize]
    public async Task<IActionResult> GetRoleProfiles(int roleId)
    {
        try
        {
            var response = await _roleService.GetRoleProfiles(roleId);
            if (response == null)
            {
                return NotFound(ApiResponse.NotFound());
            }
            return Ok(ApiResponse.Success(response));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Profiles for Role Failed {ex}");
            return Problem(ex.Message);
        }
    }

    [HttpGet("GetRoleDetails")]
    [Authorize]
    public async Task<IActionResult> GetRoleDetails(int roleId)
    {
        try
        {
            var response = await _roleService.GetRoleDetails(roleId);
            if (response == null)
            {
                return NotFound(ApiResponse.NotFound());
            }
            return Ok(ApiResponse.Success(response));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Role Details Failed {ex}");
            return Problem(ex.Message);
        }
    }

    /// <summary>
    /// This controller's route prefix keeps it distinct from the GetActions on ProfileController.
    /// This one also takes a profileId as a string.
    /// </summary>
    [HttpGet("GetActions")]
    [Authorize]
    public async Task<IActionResult> GetRoleActions(int menuId, string profileId)
    {
        try
        {
            var response = await _roleService.GetRoleActions(menuId, profileId);
            if (response == null)
            {
                return NotFound(ApiResponse.NotFound());
            }
            return Ok(ApiResponse.Success(response));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Role Actions Failed {ex}");
            return Problem(ex.Message);
        }
    }

    [HttpGet("GetMasters")]
    [Authorize]
    public async Task<IActionResult> GetAllMasters()
    {
        try
        {
            var response = await _roleService.GetAllMasters();
            if (response == null)
            {
                return NotFound(ApiResponse.NotFound());
            }
            return Ok(ApiResponse.Success(response));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Masters Failed {ex}");
            return Problem(ex.Message);
        }
    }

    /// <summary>
    /// searchCondition defaults to an empty string when the query omits it.
    /// </summary>
    [HttpGet("GetMasterData")]
    [Authorize]
    public async Task<IActionResult> GetMasterData(int masterId,int typeId,string searchCondition = "")
    {
        try
        {
            // The service takes its arguments in a different order from this action: masterId,
            // then searchCondition, then typeId.
            var response = await _roleService.GetMasterData(masterId, searchCondition,typeId);
            if (response == null)
            {
                return NotFound(ApiResponse.NotFound());
            }
            return Ok(ApiResponse.Success(response));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Master Data for Master failed {ex}");
            return Problem(ex.Message);
        }
    }

    [HttpGet("GetEntryRestriction")]
    [Authorize]
    public async Task<IActionResult> GetEntryRestriction(int roleId)
    {
        try
        {
            var response = await _roleService.GetEntryRestriction(roleId);
            if (response == null)
            {
                return NotFound(ApiResponse.NotFound());
            }
            return Ok(ApiResponse.Success(response));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Entry Restriction details Failed {ex}");
            return Problem(ex.Message);
        }
    }

    [HttpGet("GetTransactionRights")]
    [Authorize]
    public async Task<IActionResult> GetTransactionRights(int roleId)
    {
        try
        {
            var response = await _roleService.GetTransactionRights(roleId);
            if (response == null)
            {
                return NotFound(ApiResponse.NotFound());
            }
            return Ok(ApiResponse.Success(response));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Transaction Rights details Failed {ex}");
            return Problem(ex.Message);
        }
    }

    /// <summary>
    /// The RoleDetails body is unpacked field by field into the service call. This includes the
    /// menu actions to add and to exclude beyond what the chosen profile grants.
    /// </summary>
    [HttpPost("UpsertRole")]
    [Authorize]
    public async Task<IActionResult> UpsertRole(RoleDetails roleDetails)
    {
        try
        {
            // This placeholder is always replaced by one of the two branches below before it is
            // returned.
            var response = new ApiResponse();
            var upsertRes = await _roleService.UpsertRole(roleDetails.roleId,roleDetails.roleName,roleDetails.profileId, roleDetails.roleTransRights, roleDetails.rolesMasters, roleDetails.menuActionAddition,roleDetails.menuActionExclusion);
            // Only CONFLICT is checked. Any other ErrorType value falls through to the success
            // message below.
            if (upsertRes.ErrorType == Enums.ErrorType.CONFLICT)
            {
                return Conflict(ApiResponse.Failure(upsertRes.ErrorType,upsertRes.ErrorMessage));
            }
            // A roleId of 0 marks a new role, so the message says inserted. For example, roleId 0
            // gives "Role Inserted Successfully." and roleId 5 gives "Role Updated Successfully."
            if (roleDetails.roleId == 0)
            {
                response = ApiResponse.Created("Role Inserted Successfully.");
            }
            else
            {
                response = ApiResponse.Created("Role Updated Successfully.");
            }
            // The payload has the Created shape but is sent with status 200 through Ok, not 201 as
            // in ProfileController.UpsertProfile.
            return Ok(response);
        }
        catch (Exception ex)
        {
            _logger.LogError($"Upserting Role Failed {ex}");
            return Problem(ex.Message);
        }
    }

    /// <summary>
    /// Deletion is exposed as an HTTP GET. roleId is passed to the service as a raw string.
    /// </summary>
    [HttpGet("DeleteRole")]
    [Authorize]
    public async Task<IActionResult> DeleteRoles(string roleId)
    {
        try
        {
            var response = await _roleService.DeleteRole(roleId);
            // A CONFLICT from the service becomes 409 with its message. Every other outcome is
            // reported as a successful deletion.
            if (response.ErrorType == Enums.ErrorType.CONFLICT)
            {
                return Conflict(ApiResponse.Failure(response.ErrorType, response.ErrorMessage));
            }
            return Ok(ApiResponse.Delete("Role(s) deleted successfully."));
        }
        catch(Exception ex)
        {
            _logger.LogError($"Deleting Roles failed {ex}");
            return Problem(ex.Message);
        }
    }

}
