/*
 * Serves the two entry points that come before a user holds a token: listing the available
 * databases and swapping a username and password for tokens. Neither action is marked [Authorize].
 * Login first resolves a connection string for the requested database and stores it in the
 * request's database configuration. It then looks the user up, checks the password and asks the
 * token service for tokens. Each failure maps to its own HTTP status, wrapped in the shared
 * ApiResponse shapes.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Ixtenex.Security.WebApi.Authentication;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Models.ApiResponse;
using Ixtenex.Security.WebApi.Services;
using Ixtenex.Service.Common.UtilityManager;

namespace Ixtenex.Security.WebApi.Controllers;

[ApiController]
[Route("[controller]")]
public class LoginController : ControllerBase
{
    private readonly IDefaultDbService _defaultDbService;
    /// <summary>
    /// Holds the Value of an IOptionsSnapshot, which is scoped per request. Any service in the same
    /// request that reads DatabaseConfiguration through IOptionsSnapshot sees the DBConnection that
    /// Login writes here.
    /// </summary>
    private readonly DatabaseConfiguration _dbConfiguration;
    private readonly IUserService _userService;
    private readonly ILogger<LoginController> _logger;
    private readonly ITokenService _tokenService;
    private readonly IHttpContextAccessor _contextAccessor;

    public LoginController(IDefaultDbService defaultDbService, IHttpContextAccessor contextAccessor, ITokenService tokenService,
        IOptionsSnapshot<DatabaseConfiguration> dbConfiguration, ILogger<LoginController> logger, IUserService userService)
    {
        _defaultDbService = defaultDbService;
        _tokenService = tokenService;
        _dbConfiguration = dbConfiguration.Value;
        _logger = logger;
        _userService = userService;
        _contextAccessor = contextAccessor;
    }

    [HttpGet("GetCompany")]
    public async Task<IActionResult> GetCompany()
    {
        try
        {
            // A null result becomes 404. Any exception is logged with its full text, but the
            // client gets only its message in a problem response.
            var response = await _defaultDbService.GetDatabase();
            if (response == null)
            {
                return NotFound(ApiResponse.NotFound());
            }
            return Ok(ApiResponse.Success(response));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Databases Failed {ex}");
            return Problem(ex.Message);
        }
    }

    [HttpPost("login")]
    public async Task<IActionResult> Login(LoginRequest loginRequest)
    {
        try
        {
            // A null Username skips every lookup and falls through to the 401 at the end.
            if (loginRequest.Username != null)
            {
                // The Database field of the request picks the connection string. A null or empty
                // result stops the login before any user lookup.
                var connectionString = await _defaultDbService.GetConnectionString(loginRequest.Database);
                if (string.IsNullOrEmpty(connectionString))
                {
                    return NotFound(ApiResponse.NotFound("Database Not Found"));
                }
                // This is written before GetUser, so the user is read against the database the
                // caller chose rather than the configured default.
                _dbConfiguration.DBConnection = connectionString;
                var response = await _userService.GetUser(loginRequest.Username);
                if (response == null)
                {
                    return NotFound(ApiResponse.NotFound("User Not Found"));
                }
                // The plain password is checked against the stored Password value by
                // PasswordHelper. A mismatch returns 400, which differs from the 404 for an
                // unknown user.
                if (response != null && !PasswordHelper.VerifyPassword(loginRequest.Password, response.Password))
                {
                    return BadRequest(ApiResponse.BadRequest("Incorrect Password! Please check your password!"));
                }

                // The tokens combine the requested username and database with the Id of the stored
                // user record.
                var token = _tokenService.CreateToken(loginRequest.Username, loginRequest.Database,response.Id);
                return Ok(new SuccessResponse<string, Tokens>("Login successful", token));
            }
            return Unauthorized(new ErrorResponse<string>("Invalid credentials"));
        }
        catch (ArgumentException ex)
        {
            // Argument errors from any step above are logged at information level and returned as
            // 400 with their message instead of 500.
            _logger.LogInformation(ex.Message);
            return BadRequest(ApiResponse.BadRequest(ex.Message));
        }
        catch (Exception ex)
        {
            _logger.LogError(ex.Message);
            return Problem(ex.Message);
        }
    }
}
