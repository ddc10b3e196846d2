/*
 * Exposes authorized HTTP endpoints for user data: screens and actions, paged summaries, details,
 * create/update and delete, time zones, roles, file upload and deletion, password changes, and
 * document mappings. Each action checks its simple inputs first, passes the work to the injected
 * IUserService, and wraps what comes back in an ApiResponse inside an HTTP result. Read endpoints
 * branch on whether the service returned null. Write endpoints switch on the ErrorType the service
 * reports. The only shared state is the service and logger, so no call order between endpoints is
 * needed.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.Constants;
using Ixtenex.Service.Common.Controller;
using Ixtenex.Service.Common.Extension;
using Microsoft.Extensions.Logging;
using Ixtenex.Service.Common.Enums;
using System.Collections.Generic;
using Ixtenex.Service.Common.Models;
using Ixtenex.Quantum.Api.Services;
using Ixtenex.Service.Common.UtilityManager;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Models;

namespace Ixtenex.Quantum.Api.Controllers
{
    /// <summary>
    /// With [ApiController] and the "[controller]" route token, every action below is reached under
    /// a "User/" prefix, for example User/GetScreens. Complex parameters with no source attribute
    /// are bound from the request body.
    /// </summary>
    [ApiController]
    [Route("[controller]")]
    public class UserController(ILogger<UserController> logger, IUserService userService) : IxtenexApiController
    {
        /// <summary>
        /// Primary-constructor parameters are copied into readonly fields so every action uses the
        /// same injected service for the lifetime of the controller instance.
        /// </summary>
        private readonly IUserService _userService = userService;
        private readonly ILogger<UserController> _logger = logger;

        [HttpGet("GetScreens")]
        [Authorize()]
        public async Task<IActionResult> GetScreens()
        {
            try
            {
                // The service call is awaited inside the try, so database errors thrown
                // asynchronously still reach the catch blocks below.
                var result = await _userService.GetScreens();
                // A null result still gives HTTP 200; only the NotFound payload inside the body
                // tells the caller nothing was found.
                return result == null ? Ok(ApiResponse.NotFound()) : Ok(ApiResponse.Success(result));
            }
            catch (SqlException sqlEx)
            {
                // SqlException must be caught before the general Exception handler; the reverse
                // order would not compile, because the broader catch would hide this one.
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                // Database errors become a 400 carrying the SqlError code and an extracted
                // message, not a 500.
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting Screens Failed {ex}");
                // Any other failure uses the generic ExceptionCode and returns 500, keeping
                // database faults distinguishable from unexpected ones.
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }

        [HttpGet("GetUserScreens")]
        [Authorize()]
        public async Task<IActionResult> GetUserScreens()
        {
            try
            {
                var result = await _userService.GetUserScreens();
                // As with GetScreens, a null list is reported as 200 with a NotFound body rather
                // than a 404 status.
                return result == null ? Ok(ApiResponse.NotFound()) : Ok(ApiResponse.Success(result));
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting User Screens Failed {ex}");
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }

        [HttpGet("GetUserAction")]
        [Authorize()]
        public async Task<IActionResult> GetUserAction([Required] int screenId)
        {
            try
            {
                // Zero and negative ids are rejected here, so only positive screen ids ever reach
                // the service.
                if (screenId <= 0)
                {
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Please provide a valid ScreenId."));
                }

                var result = await _userService.GetUserAction(screenId);
                // Unlike the list endpoints, a missing result here returns a real 404 status.
                return result == null ? NotFound(ApiResponse.NotFound()) : Ok(ApiResponse.Success(result));
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting User Actions Failed {ex}");
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }

        [Authorize]
        [HttpGet("GetUserSummary")]
        public async Task<IActionResult> GetUserSummary(int pageNo, int pageSize, string search = "")
        {
            try
            {
                // Only negatives are rejected; pageNo 0 and pageSize 0 both pass through to the
                // service unchanged.
                if (pageNo < 0 || pageSize < 0)
                {
                    // When both values are bad, PageNo is reported: pageNo=-1 with pageSize=-5
                    // yields "Please provide a valid PageNo."
                    string pageNoOrSize = pageNo < 0 ? "Please provide a valid PageNo." : "Please provide a valid PageSize.";
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, pageNoOrSize));
                }

                // search defaults to an empty string when the query omits it, and it is forwarded
                // as is.
                var result = await _userService.GetUserSummary(pageNo, pageSize, search);
                return result == null ? Ok(ApiResponse.NotFound()) : Ok(ApiResponse.Success(result, "User Summary retrieved."));
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting User Summary Failed {ex}");
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }

        [HttpGet("GetUserDetails")]
        [Authorize()]
        public async Task<IActionResult> GetUserDetails([Required] int id)
        {
            try
            {
                // Ids of zero or below are refused before any database call.
                if (id <= 0)
                {
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Please provide a valid Id."));
                }

                var result = await _userService.GetUserDetails(id);
                // A missing user is answered with 400 and code 0 rather than 404, which callers
                // must treat as "user does not exist".
                return result == null ? BadRequest(ApiResponse.Failure(0, "User does not exist.")) : Ok(ApiResponse.Success(result));
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting User Details Failed {ex}");
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }

        [Authorize]
        [HttpPost("UpsertUser")]
        public async Task<IActionResult> UpsertUser([FromBody] UserRequest user)
        {
            try
            {

                // HandleModelValidation comes from the IxtenexApiController base class and builds
                // the error response from the current ModelState.
                if (!ModelState.IsValid)
                {
                    return HandleModelValidation();
                }

                // The service reports its outcome through ErrorType, OutputId and OutputMessage
                // instead of throwing, and the switch below maps each outcome to an HTTP status.
                var result = await _userService.UpsertUser(user);

                switch (result.ErrorType)
                {
                    // A conflict returns 409, and the service's OutputId is used as the response
                    // code.
                    case ErrorType.Conflict:
                        return Conflict(ApiResponse.Failure(result.OutputId, result.OutputMessage));

                    case ErrorType.Exception:
                        // The full database message is logged, but only the ExtractMessage form of
                        // it is sent to the client.
                        _logger.LogError("Database error occurred: " + result.OutputMessage);
                        return BadRequest(ApiResponse.Failure(result.OutputId, result.OutputMessage.ExtractMessage()));

                    case ErrorType.ValidationError:
                        return BadRequest(ApiResponse.Failure(result.OutputId, result.OutputMessage));

                    // Every ErrorType not listed above, including success, lands here and produces
                    // 201 Created with the message and OutputId.
                    default:
                        var successResponse = ApiResponse.Created(result.OutputMessage, result.OutputId);
                        return CreatedAtAction("UpsertUser", successResponse);
                }
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (ArgumentException ex)
            {
                _logger.LogError(ex.Message);
                return NotFound(ApiResponse.NotFound(ex.Message));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Upserting User Failed {ex}");
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }

        [Authorize]
        [HttpDelete("DeleteUser")]
        public async Task<IActionResult> DeleteUser(List<IdTableType> id)
        {
            try
            {
                // A null or empty list is rejected so the service is never asked to delete
                // nothing.
                if (id == null || id.Count == 0)
                {
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Valid UserId(s) must be provided for deletion."));
                }

                var result = await _userService.DeleteUser(id);

                switch (result.ErrorType)
                {
                    case ErrorType.Conflict:
                        return Conflict(ApiResponse.Failure(result.OutputId, result.OutputMessage));

                    case ErrorType.Exception:
                        _logger.LogError("Database error occurred: " + result.OutputMessage);
                        return BadRequest(ApiResponse.Failure(result.OutputId, result.OutputMessage.ExtractMessage()));

                    case ErrorType.ValidationError:
                        // Validation failures use code 0 here instead of OutputId, unlike
                        // UpsertUser.
                        return BadRequest(ApiResponse.Failure(0, result.OutputMessage));

                    default:
                        // Success returns 200 with a Delete payload built from the service's id
                        // and message, not 201.
                        return Ok(ApiResponse.Delete(result.OutputId, result.OutputMessage));
                }
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Deleting User Failed {ex}");
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }

        [HttpGet("GetTimeZone")]
        [Authorize()]
        public async Task<IActionResult> GetTimeZone([Required] int type, string search = "")
        {
            try
            {
                // type must be positive; search is optional and defaults to empty.
                if (type <= 0)
                {
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Please provide a valid Type."));
                }

                var result = await _userService.GetTimeZone(type, search);                
                return result == null ? Ok(ApiResponse.NotFound()) : Ok(ApiResponse.Success(result));
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting TimeZone Failed {ex}");
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }

        [HttpGet("GetRole")]
        [Authorize()]
        public async Task<IActionResult> GetRole(string search = "")
        {
            try
            {
                // No input checks are made here; an empty search is passed straight to the
                // service.
                var result = await _userService.GetRole(search);
                return result == null ? Ok(ApiResponse.NotFound()) : Ok(ApiResponse.Success(result));
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting Role Failed {ex}");
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }

        [Authorize]
        [HttpPost("UploadUserFiles")]
        public async Task<IActionResult> UploadUserFiles([FromForm] List<UploadFile> userFiles, [Required] int id)
        {
            try
            {
                // The count and id checks run before ModelState, so these specific messages take
                // priority over generic validation errors.
                if (userFiles.Count == 0 || id <= 0)
                {
                    // When both checks fail, the missing-files message is shown.
                    var invalidField = userFiles.Count == 0 ? "Please provide files." : "Please provide a valid UserId.";
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, invalidField));
                }

                if (!ModelState.IsValid)
                {
                    return HandleModelValidation();
                }

                // This service result has a different shape, with Message and Result instead of
                // OutputMessage and OutputId, and Result is echoed back even on failure.
                var result = await _userService.UploadUserFiles(userFiles, id);

                switch (result.ErrorType)
                {
                    case ErrorType.ValidationError:
                        // Validation failures return 400 with code 0 and include the Result
                        // payload so the caller can see per-file details.
                        return BadRequest(ApiResponse.Failure(0, result.Message, result.Result));
                    // Failed and Exception share one branch and both return 400 with
                    // ExceptionCode; neither is logged here.
                    case ErrorType.Failed:
                    case ErrorType.Exception:
                        return BadRequest(ApiResponse.Failure(ResponseCodes.ExceptionCode, result.Message, result.Result));
                    default:
                        // Any other ErrorType is treated as success and returns 201 with the
                        // service's Result.
                        var successResponse = ApiResponse.Created(result.Message, result.Result);
                        return CreatedAtAction("UploadUserFiles", successResponse);
                }
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"An error occurred while processing the file upload request {ex}");
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }

        [Authorize]
        [HttpDelete("DeleteUserFile")]
        public async Task<IActionResult> DeleteFile(DeleteFileRequest deleteRequest)
        {
            try
            {
                if (!ModelState.IsValid)
                {
                    return HandleModelValidation();
                }

                // The whole DeleteFileRequest is handed to the service, which decides which stored
                // file to remove.
                var result = await _userService.DeleteFile(deleteRequest);

                // Only two outcomes are intercepted; Conflict or any other ErrorType falls through
                // to the success response below.
                switch (result.ErrorType)
                {
                    case ErrorType.ValidationError:
                        return BadRequest(ApiResponse.Failure(result.OutputId, result.OutputMessage));

                    case ErrorType.Exception:
                        _logger.LogError("Database error occurred: " + result.OutputMessage);
                        return BadRequest(ApiResponse.Failure(result.OutputId, result.OutputMessage.ExtractMessage()));
                }

                // Reached for success and for any ErrorType not matched above, returning 200 with
                // a Delete payload.
                return Ok(ApiResponse.Delete(result.OutputId, result.OutputMessage));
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                // The log line includes the request's FieldType so failures can be told apart by
                // the kind of file being deleted.
                _logger.LogError($"Deleting User {deleteRequest.FieldType} Failed {ex}");
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }

        [HttpPost("UpdatePassword")]
        [Authorize()]
        public async Task<IActionResult> UpdatePassword([Required][FromForm] string oldPassword, [Required][FromForm] string newPassword)
        {
            try
            {
                // Both passwords arrive as form fields. When both are empty, the old-password
                // message is reported first.
                if (string.IsNullOrEmpty(oldPassword) || string.IsNullOrEmpty(newPassword))
                {
                    var invalidField = string.IsNullOrEmpty(oldPassword) ? "Please provide the old password." : "Please provide the new password.";
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, invalidField));
                }

                // string.Equals here is ordinal and case-sensitive, so "Secret" and "secret" count
                // as different and pass this check.
                if (oldPassword.Equals(newPassword))
                {
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, $"New Password cannot be same as Old Password."));
                }

                // Only the two passwords are passed; no user identifier is sent from this action.
                var result = await _userService.UpdatePassword(oldPassword, newPassword);

                switch (result.ErrorType)
                {
                    case ErrorType.Conflict:
                        return Conflict(ApiResponse.Failure(result.OutputId, result.OutputMessage));

                    case ErrorType.Exception:
                        _logger.LogError("Database error occurred: " + result.OutputMessage);
                        return BadRequest(ApiResponse.Failure(result.OutputId, result.OutputMessage.ExtractMessage()));

                    case ErrorType.ValidationError:
                        return BadRequest(ApiResponse.Failure(0, result.OutputMessage));

                    default:
                        var successResponse = ApiResponse.Created(result.OutputMessage, result.OutputId);
                        // A successful password change is reported as 201 Created through
                        // CreatedAtAction.
                        return CreatedAtAction("UpdatePassword", successResponse);
                }
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Updating Password Failed {ex}");
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }

        [HttpPost("UpdateUserPassword")]
        [Authorize()]
        public async Task<IActionResult> UpdateUserPassword([Required][FromForm] string password, [Required] int userId)
        {
            try
            {
                // The password comes from the form and userId from the query; an empty password is
                // reported ahead of a bad userId.
                if (string.IsNullOrEmpty(password) || userId <= 0)
                {
                    var invalidField = string.IsNullOrEmpty(password) ? "Please provide the password." : "Please provide the userId.";
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, invalidField));
                }

                // Unlike UpdatePassword, there is no old password to compare against; the service
                // sets the given password for the user with userId.
                var result = await _userService.UpdateOtherUserPassword(password, userId);

                switch (result.ErrorType)
                {
                    case ErrorType.Conflict:
                        return Conflict(ApiResponse.Failure(result.OutputId, result.OutputMessage));

                    case ErrorType.Exception:
                        _logger.LogError("Database error occurred: " + result.OutputMessage);
                        return BadRequest(ApiResponse.Failure(result.OutputId, result.OutputMessage.ExtractMessage()));

                    case ErrorType.ValidationError:
                        return BadRequest(ApiResponse.Failure(0, result.OutputMessage));

                    default:
                        // Success again returns 201 with the service's message and OutputId.
                        var successResponse = ApiResponse.Created(result.OutputMessage, result.OutputId);
                        return CreatedAtAction("UpdateUserPassword", successResponse);
                }
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Updating User Password Failed {ex}");
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }

        [Authorize]
        [HttpPost("UpsertUserDocMap")]
        public async Task<IActionResult> UpsertUserDocMap([FromBody] UserDocMapRequest user)
        {
            try
            {

                // Checked before the service call, so an invalid UserDocMapRequest never reaches
                // the database.
                if (!ModelState.IsValid)
                {
                    return HandleModelValidation();
                }

                // Uses the same ErrorType-to-status mapping as UpsertUser, so changes to one
                // switch usually belong in both.
                var result = await _userService.UpsertUserDocMap(user);

                switch (result.ErrorType)
                {
                    case ErrorType.Conflict:
                        return Conflict(ApiResponse.Failure(result.OutputId, result.OutputMessage));

                    case ErrorType.Exception:
                        _logger.LogError("Database error occurred: " + result.OutputMessage);
                        return BadRequest(ApiResponse.Failure(result.OutputId, result.OutputMessage.ExtractMessage()));

                    case ErrorType.ValidationError:
                        return BadRequest(ApiResponse.Failure(result.OutputId, result.OutputMessage));

                    default:
                        var successResponse = ApiResponse.Created(result.OutputMessage, result.OutputId);
                        return CreatedAtAction("UpsertUserDocMap", successResponse);
                }
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (ArgumentException ex)
            {
                _logger.LogError(ex.Message);
                return NotFound(ApiResponse.NotFound(ex.Message));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Upserting User Failed {ex}");
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }
    }
}
