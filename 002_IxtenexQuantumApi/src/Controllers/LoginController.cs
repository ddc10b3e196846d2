/*
 * Provides HTTP endpoints for signing in and recovering accounts: looking up a user's company,
 * validating credentials (plain or licensed), issuing and refreshing access and refresh tokens,
 * logging out by device token, and starting and finishing a password reset. Each action checks its
 * input, passes the work to IDefaultDbService, IUserService or ITokenService, and turns the result
 * into an HTTP status with a response envelope. The two login actions first resolve a database
 * name from the entity id, then validate the user, then combine both into a TokenClaim for the
 * token service. Actions that get a service result switch on its ErrorType to choose 409, 400 or
 * success, and each action catches its own exceptions.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.ComponentModel.DataAnnotations;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.Authentication;
using Ixtenex.Service.Common.Controller;
using Ixtenex.Service.Common.Extension;
using Ixtenex.Service.Common.Services;
using Ixtenex.Service.Common.Constants;
using Ixtenex.Service.Common.UtilityManager;
using Ixtenex.Service.Common.Models;
using Ixtenex.Service.Common.Enums;
using System.Data.SqlClient;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Services;

namespace Ixtenex.Quantum.Api.Controllers
{
    /// <summary>
    /// The [controller] token takes the class name without its Controller suffix, so every route
    /// starts with Login, for example POST Login/Login or GET Login/GetCompany.
    /// </summary>
    [ApiController]
    [Route("[controller]")]
    public class LoginController : IxtenexApiController
    {
        /// <summary>
        /// These injected services are the controller's only state, so each request reaches data
        /// and tokens only through them.
        /// </summary>
        private readonly IDefaultDbService _defaultDbService;
        private readonly IUserService _userService;
        private readonly ILogger<LoginController> _logger;
        private readonly ITokenService _tokenService;

        /// <summary>
        /// Called by dependency injection for each request, which must have all four services
        /// registered.
        /// </summary>
        public LoginController(IDefaultDbService defaultDbService, ITokenService tokenService, ILogger<LoginController> logger, IUserService userService)
        {
            _defaultDbService = defaultDbService;
            _tokenService = tokenService;
            _logger = logger;
            _userService = userService;
        }

        /// <summary>
        /// Reads userName from the query string and returns the company found for it, or 404 when
        /// the lookup returns null.
        /// </summary>
        [HttpGet("GetCompany")]
        public async Task<IActionResult> GetCompany([Required] string userName)
        {
            try
            {
                // Checks for a missing or empty name inside the action itself so that case always
                // gets this message and the BadRequest code.
                if (string.IsNullOrEmpty(userName)) return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Please provide a valid User Name."));
                var result = await _defaultDbService.GetCompany(userName);
                if (result == null) return NotFound(ApiResponse.NotFound());
                return Ok(ApiResponse.Success(result));
            }
            catch (SqlException sqlEx)
            {
                // The SqlException handler must come before the general Exception handler, because
                // C# rejects a catch clause that an earlier, broader clause already covers.
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                // Database failures are reported as 400 with the SqlError code rather than as 500.
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ExceptionExtensions.ExtractError(sqlEx)));
            }
            catch (Exception ex)
            {
                // Any other failure is logged with its full exception text and returned as 500
                // with the extracted error message.
                _logger.LogError($"Getting Company Failed {ex}");
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ExceptionExtensions.ExtractError(ex));
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }

        /// <summary>
        /// Authenticates a LoginRequest body and, on success, returns the user's data together with
        /// a new token pair.
        /// </summary>
        [HttpPost("Login")]
        public async Task<IActionResult> Login(LoginRequest loginRequest)
        {
            try
            {
                // Replies to an invalid model are left to the base class helper, so the rest of
                // the action can assume the request passed validation.
                if (!ModelState.IsValid)
                {
                    return HandleModelValidation();
                }

                // Only a request with a LoginName goes on to validation; a null name falls through
                // to the 401 at the end.
                if (loginRequest.LoginName is not null)
                {
                    // The database name is fetched before the user is validated because it becomes
                    // the DataBase claim in the token.
                    var result = await _defaultDbService.GetDatabaseName(loginRequest.EntityId);
                    var response = await _userService.ValidateUser(loginRequest);
                    // An OutputId of 0 means validation failed, and that 0 is sent back as the
                    // failure code; any other value is treated as the user id, so an OutputId of
                    // 42 becomes UserId 42 in the claim.
                    if(response.OutputId == 0)
                        return BadRequest(ApiResponse.Failure(response.OutputId, response.OutputMessage));

                    // The claim mixes request values (name, entity, channel) with the validated id
                    // and the resolved database name.
                    var tokenClaim = new TokenClaim
                    {
                        LoginName = loginRequest.LoginName,
                        UserId = response.OutputId,
                        DataBase = result,
                        EntityId = loginRequest.EntityId,
                        ChannelId = loginRequest.ChannelId,
                    };
                    // The null-conditional accesses below mean a null token yields null token
                    // fields in the reply rather than an exception.
                    var token = _tokenService.CreateToken(tokenClaim);
                    // The reply is an anonymous object, not an ApiResponse, with user data and
                    // both tokens passed through Utils.SerializeData and the expiry minutes sent
                    // unchanged.
                    return Ok(new
                    {
                        Status = ResponseStatus.Authentication,
                        Code = ResponseCodes.AuthenticationCode,
                        response.OutputMessage,
                        Response = new
                        {
                            Data = Utils.SerializeData(response.Data),
                            AccessToken = Utils.SerializeData(token?.AccessToken),
                            RefreshToken = Utils.SerializeData(token?.RefreshToken),
                            token?.TokenExpiryMin
                        }
                    });
                }
                // Reached only when LoginName is null.
                return Unauthorized(new { Message = "Invalid credentials" });
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ExceptionExtensions.ExtractError(sqlEx)));
            }
            catch (ArgumentException argEx)
            {
                // Argument errors are logged with their message only and returned as 400 with that
                // message, unlike the general case below, which returns 500.
                _logger.LogError(argEx.Message);
                return BadRequest(ApiResponse.Failure(ResponseCodes.ExceptionCode, argEx.Message));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Login Failed {ex}");
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ExceptionExtensions.ExtractError(ex));
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }

        /// <summary>
        /// Takes a refresh token from the query string and returns a new access and refresh token
        /// pair in the same shape as the login reply, without user data.
        /// </summary>
        [HttpGet("RegenerateTokens")]
        public async Task<ActionResult<Tokens>> RegenerateTokens([Required] string refreshToken)
        {
            try
            {
                // A missing or empty token is rejected here; binding turns an empty value into null.
                if (string.IsNullOrEmpty(refreshToken)) return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Please provide Refresh Token."));
                // Call a method to regenerate the tokens based on the refresh token
                var tokens = await _tokenService.RegenerateTokens(refreshToken);

                // Although the declared type is ActionResult<Tokens>, the body sent is this
                // anonymous envelope.
                return Ok(new
                {
                    Status = ResponseStatus.Authentication,
                    Code = ResponseCodes.AuthenticationCode,
                    Message = "Tokens Regenerated",
                    Response = new
                    {
                        AccessToken = Utils.SerializeData(tokens?.AccessToken),
                        RefreshToken = Utils.SerializeData(tokens?.RefreshToken),
                        tokens?.TokenExpiryMin
                    }
                });
            }
            catch (Microsoft.IdentityModel.Tokens.SecurityTokenExpiredException)
            {
                // An expired refresh token gets 400 with a fixed message and is not logged; there
                // is no SqlException handler here, so database errors reach the 500 branch.
                return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Refresh token has expired"));
            }
            catch (Exception ex)
            {
                // Handle the exception and return an appropriate error response

                _logger.LogError($"Token Regeneration failed {ex}");
                // Every other failure, including a rejected token that has not expired, ends here
                // as 500.
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ExceptionExtensions.ExtractError(ex));
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }
        #region Public APIs

        /// <summary>
        /// Logout a user. This API is used to logout a user.
        /// </summary>
        /// <param name="deviceToken"></param>
        /// <returns></returns>
        [Authorize]
        [HttpDelete("Logout")]
        [Microsoft.AspNetCore.Mvc.ApiExplorerSettings(IgnoreApi = true)]
        public async Task<IActionResult> Logout([Required] string deviceToken)
        {
            // [Authorize] means only an authenticated caller reaches this action, and the
            // ApiExplorerSettings attribute keeps it out of generated API descriptions.
            try
            {
                if (string.IsNullOrEmpty(deviceToken)) return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "DeviceToken Required"));

                var response = await _userService.Logout(deviceToken);
                // CustomError becomes 409, DatabaseError is logged and becomes 400 with the
                // message passed through Utils.ExtractMessage, and NotFoundError becomes 400 with
                // code 0.
                switch (response.ErrorType)
                {
                    case ErrorType.CustomError:
                        return Conflict(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case ErrorType.DatabaseError:
                        _logger.LogError("Database error occurred: " + response.OutputMessage);
                        return BadRequest(ApiResponse.Failure(response.OutputId, Utils.ExtractMessage(response.OutputMessage)));
                    case ErrorType.NotFoundError:
                        return BadRequest(ApiResponse.Failure(0, response.OutputMessage));
                }
                // Any ErrorType not matched above, including none, counts as success and returns
                // 200 with the Delete envelope.
                return Ok(ApiResponse.Delete(response.OutputId, response.OutputMessage));
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ExceptionExtensions.ExtractError(sqlEx)));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Logout Failed {ex}");

                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ExceptionExtensions.ExtractError(ex));
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }

        /// <summary>
        /// Initiates forgot password process and sends reset link to user's email
        /// </summary>
        /// <param name="request">Forgot password request containing login name and entity information</param>
        /// <returns>Action result indicating success or failure</returns>
        [HttpPost("ForgotPassword")]
        public async Task<IActionResult> ForgotPassword(ForgotPasswordRequest request)
        {
            // Request fields are checked here rather than through ModelState, so each missing
            // field gets its own message.
            try
            {
                // Validate input
                if (string.IsNullOrEmpty(request.LoginName) || string.IsNullOrEmpty(request.Link) || request.EntityId <= 0)
                {
                    // The first missing field is named, checked in the order LoginName, Link,
                    // EntityId; for example, a name of "a", an empty Link and EntityId 0 produce
                    // "Please provide Link."
                    var validationError = string.IsNullOrEmpty(request.LoginName) ? "Please provide LoginName." :
                                        string.IsNullOrEmpty(request.Link) ? "Please provide Link." : "Please provide EntityId.";
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, validationError));
                }
                
                // The entity lookup runs before the service call, so an exception thrown here ends
                // in the catch blocks and no reset is started.
                var result = await _defaultDbService.GetDatabaseName(request.EntityId);

                // Call the service to initiate forgot password
                var response = await _userService.ForgotPassword(request);

                // Handle response based on error type
                switch (response.ErrorType)
                {
                    // The same error mapping as Logout is used, plus an EmailError case.
                    case ErrorType.CustomError:
                        return Conflict(ApiResponse.Failure(response.OutputId, response.OutputMessage));

                    case ErrorType.DatabaseError:
                        _logger.LogError("Database error occurred: " + response.OutputMessage);
                        return BadRequest(ApiResponse.Failure(response.OutputId, Utils.ExtractMessage(response.OutputMessage)));

                    case ErrorType.NotFoundError:
                        return BadRequest(ApiResponse.Failure(0, response.OutputMessage));

                    case ErrorType.EmailError:
                        // Still return success since the reset token was created, just email failed
                        var emailErrorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, response.OutputMessage, response.OutputId);
                        // Returns 201 pointing at this action, but with a failure envelope
                        // carrying ExceptionCode, the service message and the OutputId.
                        return CreatedAtAction(nameof(ForgotPassword), emailErrorResponse);
                }

                // Reached for any ErrorType not handled above; replies 201 with the service
                // message and id.
                var successResponse = ApiResponse.Created(response.OutputMessage, response.OutputId);
                return CreatedAtAction(nameof(ForgotPassword), successResponse);
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ExceptionExtensions.ExtractError(sqlEx)));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Initiating Forgot Password Failed {ex}");
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ExceptionExtensions.ExtractError(ex));
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }

        /// <summary>
        /// Completes a reset from a token and a new password for the given entity.
        /// </summary>
        [HttpPost("ResetPassword")]
        public async Task<IActionResult> ResetPassword(ResetPasswordRequest request)
        {
            try
            {
                // Validate input
                if (string.IsNullOrEmpty(request.Token) || string.IsNullOrEmpty(request.NewPassword) || request.EntityId <= 0)
                {
                    // The first missing field is named, checked in the order Token, NewPassword,
                    // EntityId; a non-positive EntityId counts as missing.
                    var validationError = string.IsNullOrEmpty(request.Token) ? "Please provide Token." :
                                        string.IsNullOrEmpty(request.NewPassword) ? "Please provide New Password." : "Please provide EntityId.";
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, validationError));
                }
                
                // As in ForgotPassword, an exception from the entity lookup stops the action
                // before the password is changed.
                var result = await _defaultDbService.GetDatabaseName(request.EntityId);

                // The request goes to the service as received; token checking and the password
                // change happen there.
                var response = await _userService.ResetPassword(request);

                // Handle response based on error type
                switch (response.ErrorType)
                {
                    // There is no EmailError case here, so that type, like any other unmatched
                    // value, falls through to the 201 success reply.
                    case ErrorType.CustomError:
                        return Conflict(ApiResponse.Failure(response.OutputId, response.OutputMessage));

                    case ErrorType.DatabaseError:
                        _logger.LogError("Database error occurred: " + response.OutputMessage);
                        return BadRequest(ApiResponse.Failure(response.OutputId, Utils.ExtractMessage(response.OutputMessage)));

                    case ErrorType.NotFoundError:
                        return BadRequest(ApiResponse.Failure(0, response.OutputMessage));
                }

                var successResponse = ApiResponse.Created(response.OutputMessage, response.OutputId);
                // CreatedAtAction names this action, so the 201 reply refers back to
                // ResetPassword.
                return CreatedAtAction(nameof(ResetPassword), successResponse);
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ExceptionExtensions.ExtractError(sqlEx)));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Reset Password Failed {ex}");
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ExceptionExtensions.ExtractError(ex));
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }

        /// <summary>
        /// User Login with License. This API is used to authenticate a user by Login Name and Password and response with JWT token.<br/>
        /// <b>If this API response with HTTP:400 then the FeedBack is by the Developer for the End User.</b>
        /// </summary>
        [HttpPost("LicensedLogin")]
        public async Task<IActionResult> LicensedLogin(LoginRequest loginRequest)
        {
            // Follows the same steps as Login, but validates through ValidateLicensedUser, so a
            // user who fails the licence check gets OutputId 0 and a 400.
            try
            {
                if (!ModelState.IsValid)
                {
                    return HandleModelValidation();
                }

                if (loginRequest.LoginName is not null)
                {
                    var result = await _defaultDbService.GetDatabaseName(loginRequest.EntityId);
                    var response = await _userService.ValidateLicensedUser(loginRequest);
                    // As in Login, an OutputId of 0 is failure, and any other value becomes the
                    // UserId claim.
                    if (response.OutputId == 0)
                        return BadRequest(ApiResponse.Failure(response.OutputId, response.OutputMessage));

                    var tokenClaim = new TokenClaim
                    {
                        LoginName = loginRequest.LoginName,
                        UserId = response.OutputId,
                        DataBase = result,
                        EntityId = loginRequest.EntityId,
                        ChannelId = loginRequest.ChannelId,
                    };
                    // The token is built from the same claim fields as a plain login, so both
                    // kinds of login produce the same token shape.
                    var token = _tokenService.CreateToken(tokenClaim);
                    return Ok(new
                    {
                        Status = ResponseStatus.Authentication,
                        Code = ResponseCodes.AuthenticationCode,
                        response.OutputMessage,
                        Response = new
                        {
                            Data = Utils.SerializeData(response.Data),
                            AccessToken = Utils.SerializeData(token?.AccessToken),
                            RefreshToken = Utils.SerializeData(token?.RefreshToken),
                            token?.TokenExpiryMin
                        }
                    });
                }
                // Reached only when LoginName is null.
                return Unauthorized(new { Message = "Invalid credentials" });
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ExceptionExtensions.ExtractError(sqlEx)));
            }
            catch (ArgumentException argEx)
            {
                _logger.LogError(argEx.Message);
                return BadRequest(ApiResponse.Failure(ResponseCodes.ExceptionCode, argEx.Message));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Login Failed {ex}");
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ExceptionExtensions.ExtractError(ex));
                // The literal 500 is the same status as StatusCodes.Status500InternalServerError
                // used by the other actions.
                return StatusCode(500, response);
            }
        }

        #endregion
    }
}
