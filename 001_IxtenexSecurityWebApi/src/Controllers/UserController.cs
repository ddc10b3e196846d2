/*
 * Thin HTTP layer over the user service. Each action awaits one service call and wraps the result
 * in an ApiResponse sent as 201, 200, 404 or 409. Any exception is logged and turned into a
 * problem response that carries its message. Upsert, listing and insert require an authorized
 * caller. Password hashing, cached paging and the user-data read have no Authorize attribute on
 * the action.
 */
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;
using Ixtenex.Security.WebApi.CommonService;
using Ixtenex.Service.Common.CommonService;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Models.ApiResponse;
using Ixtenex.Security.WebApi.Services;
using Ixtenex.Service.Common.UtilityManager;

namespace Ixtenex.Security.WebApi.Controllers
{
    [ApiController]
    [Route("[controller]")]
    [DisableInProduction]
    public class UserController : ControllerBase
    {
        private readonly IUserService _userService;
        private readonly ILogger<UserController> _logger;
        public UserController(ILogger<UserController> logger, IUserService userService)
        {
            _logger = logger;
            _userService = userService;
        }

        [Microsoft.AspNetCore.Authorization.Authorize]
        [HttpPost("UpsertUser")]
        public async Task<IActionResult> UpsertUser([FromBody] UserRequest user)
        {
            try
            {
                var data = await _userService.UpsertUser(user);
                // True is answered with 201. False is answered with 409 and a fixed message about
                // an existing user or email.
                if (data)
                {
                    // CreatedAtAction points back at this same action, and the response body
                    // carries no data.
                    return CreatedAtAction(nameof(UpsertUser), ApiResponse.Created("User Upserted", null));
                }
                else
                {
                    return Conflict(ApiResponse.Failure(Enums.ErrorType.CONFLICT, "User/Email already exist."));
                }
            }
            catch (Exception ex)
            {
                _logger.LogError($"Upserting User Failed {ex}");
                return Problem(ex.Message);
            }
        }

        [Microsoft.AspNetCore.Authorization.Authorize]
        [HttpGet("GetUsers")]
        public async Task<IActionResult> GetUsers()
        {
            try
            {
                var users = await _userService.GetAllUsers();
                // Only null leads to 404. An empty collection still returns 200.
                if (users == null)
                {
                    return NotFound(ApiResponse.NotFound());
                }
                return Ok(ApiResponse<User>.Success(users));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting Users Failed {ex}");
                return Problem(ex.Message);
            }
        }

        /// <summary>
        /// Returns the hash from PasswordHelper as a bare string rather than an ApiResponse. The
        /// result depends on both the password and the channel id.
        /// </summary>
        [HttpGet("HashPassword")]
        public async Task<string> GetPassword(string password,int channelId)
        {
            return PasswordHelper.HashPasswordWithChannelId(password, channelId);
        }

        [Microsoft.AspNetCore.Authorization.Authorize]
        [HttpPost("InsertUser")]
        public async Task<IActionResult> InsertUser([FromBody] UserRequest user)
        {
            try
            {
                var data = await _userService.InsertUser(user);
                // Only CONFLICT stops the request here. Any other error type falls through to 201
                // with whatever data.Data holds.
                if (data.ErrorType == Enums.ErrorType.CONFLICT)
                {
                    return Conflict(ApiResponse.Failure(data.ErrorType, data.ErrorMessage));
                }
                return CreatedAtAction(nameof(InsertUser), ApiResponse.Created("User Upserted", data.Data));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Upserting User Failed {ex}");
                return Problem(ex.Message);
            }
        }

        [HttpGet("GetUsersFromCache")]
        public async Task<IActionResult> GetUsersFromCache(bool refreshFlag,int pageNumber, int pageSize)
        {
            try
            {
                // The refresh flag and the paging values are passed to the service as received,
                // with no range checks in this action.
                var data = await _userService.GetUserCache(refreshFlag, pageNumber, pageSize);
                if (data == null)
                {
                    return NotFound(ApiResponse.NotFound());
                }
                return Ok(ApiResponse.Success(data));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting Users Failed {ex}");
                return Problem(ex.Message);
            }
        }

        [HttpGet("GetUserData")]
        public async Task<IActionResult> GetUserData()
        {
            try
            {
                var data = await _userService.GetUserData();
                if (data == null)
                {
                    return NotFound(ApiResponse.NotFound());
                }
                return Ok(ApiResponse.Success(data));
            }catch (Exception ex)
            {
                // Unlike the other actions, this one logs only the exception message and not the
                // whole exception.
                _logger.LogError(ex.Message);
                return Problem(ex.Message);
            }
        }
    }
}
