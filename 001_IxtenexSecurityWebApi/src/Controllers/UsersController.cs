/*
 * Controller on the Users route for user summaries, roles, user details, deletion and upsert, and
 * every action requires an authorized caller. Each action awaits one IUsersService call. A read
 * that returns null gives 404, and a conflict or invalid result from a write gives 409. Any other
 * outcome gives 200 with the data inside an ApiResponse. Exceptions are logged and returned as
 * problem responses carrying their message.
 */
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;
using Ixtenex.Security.WebApi.Enums;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Models.ApiResponse;
using Ixtenex.Security.WebApi.Services;

namespace Ixtenex.Security.WebApi.Controllers
{
    [Route("[controller]")]
    [ApiController]
    public class UsersController : ControllerBase
    {
        private readonly IUsersService _usersService;
        private readonly ILogger<UsersController> _logger;
        public UsersController(IUsersService usersService, ILogger<UsersController> logger)
        {
            _usersService = usersService;
            _logger = logger;
        }

        [HttpGet("GetUserSummary")]
        [Microsoft.AspNetCore.Authorization.Authorize]
        public async Task<IActionResult> GetUserSummary()
        {
            try
            {
                var users = await _usersService.GetUsersSummary();
                // A null result is the only case that produces 404 here, so an empty summary is
                // still returned with 200.
                if (users == null)
                {
                    return NotFound(Ixtenex.Security.WebApi.Models.ApiResponse.ApiResponse.NotFound());
                }
                return Ok(Ixtenex.Security.WebApi.Models.ApiResponse.ApiResponse.Success(users));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting User Summary Failed {ex}");
                return Problem(ex.Message);
            }
        }

        [HttpGet("GetRoles")]
        [Microsoft.AspNetCore.Authorization.Authorize]
        public async Task<IActionResult> GetRoles()
        {
            try
            {
                var roles = await _usersService.GetRoles();
                if (roles == null)
                {
                    return NotFound(Ixtenex.Security.WebApi.Models.ApiResponse.ApiResponse.NotFound());
                }
                return Ok(Ixtenex.Security.WebApi.Models.ApiResponse.ApiResponse.Success(roles));
            }catch (Exception ex)
            {
                _logger.LogError($"Getting Roles Failed {ex}");
                return Problem(ex.Message);
            }
        }

        [HttpGet("GetUserDetails")]
        [Microsoft.AspNetCore.Authorization.Authorize]
        public async Task<IActionResult> GetUserDetails(int userId)
        {
            try
            {
                // The user id is an int here, while DeleteUsers takes the id as a string and
                // passes it to the service unchanged.
                var user = await _usersService.GetUserDetails(userId);
                if (user == null)
                {
                    return NotFound(ApiResponse.NotFound());
                }
                return Ok(Ixtenex.Security.WebApi.Models.ApiResponse.ApiResponse.Success(user));
            }
            catch(Exception ex)
            {
                _logger.LogError($"Getting User Details Failed {ex}");
                return Problem(ex.Message);
            }
        }

        [HttpDelete("DeleteUser")]
        [Microsoft.AspNetCore.Authorization.Authorize]
        public async Task<IActionResult> DeleteUsers(string userId)
        {
            try
            {
                var result = await _usersService.DeleteUsers(userId);
                // Only INVALID is mapped to 409. Any other error type, including CONFLICT, falls
                // through to 200.
                if (result.ErrorType == ErrorType.INVALID)
                {
                    return Conflict(Ixtenex.Security.WebApi.Models.ApiResponse.ApiResponse.Failure(result.ErrorType,result.ErrorMessage));
                }
                // The message from the service is reused as the text of the delete confirmation.
                return Ok(Ixtenex.Security.WebApi.Models.ApiResponse.ApiResponse.Delete(result.ErrorMessage));
            }catch (Exception ex)
            {
                _logger.LogError($"Deleting Roles failed {ex}");
                return Problem(ex.Message);
            }
        }

        [HttpPost("UpsertUser")]
        [Microsoft.AspNetCore.Authorization.Authorize]
        public async Task<IActionResult> UpsertUser([FromBody] UserRequest user)
        {
            try
            {
                // This placeholder is always replaced by one of the two branches below before it
                // is returned.
                object res = new object();
                var result = await _usersService.UpsertUser(user);
                // A CONFLICT from the service ends the request with 409 before any success body is
                // built.
                if (result.ErrorType == ErrorType.CONFLICT)
                {
                    return Conflict(Ixtenex.Security.WebApi.Models.ApiResponse.ApiResponse.Failure(result.ErrorType, result.ErrorMessage));
                }
                // An Id of 0 marks a new user, so the message says inserted. Any other Id says
                // updated. Both cases are built with the Created wrapper but are sent with status
                // 200 rather than 201.
                if (user.Id == 0)
                {
                    res = Ixtenex.Security.WebApi.Models.ApiResponse.ApiResponse.Created("User Inserted", result.Data);
                }
                else
                {
                    res = Ixtenex.Security.WebApi.Models.ApiResponse.ApiResponse.Created("User Updated", result.Data);
                }
                
                return Ok(res);
            }catch (Exception ex)
            {
                _logger.LogError($"Upsert Failed. {ex}");
                return Problem(ex.Message);
            }
        }
    }
}
