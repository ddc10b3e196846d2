/*
 * Exposes authorized HTTP endpoints under the DashBoard route that pass query or body input to
 * IDashBoardService and turn its results and exceptions into ApiResponse envelopes. Each action
 * has the same shape: optional input checks, one awaited service call, then a status code. The
 * read actions map a null result to a not-found envelope. The two notification updates instead
 * switch on the DBError carried by the service result. Every action catches SqlException first and
 * answers 400, catches any other exception and answers 500, and logs both through the injected
 * logger.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Services;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.Controller;
using Ixtenex.Service.Common.Extension;
using Ixtenex.Service.Common.UtilityManager;
using System.Data.SqlClient;

namespace Ixtenex.Quantum.Api.Controllers
{
    /// <summary>
    /// The [controller] token resolves to DashBoard, so actions are reached as
    /// DashBoard/GetNotification and so on; under ApiController the simple int parameters bind from
    /// the query string and the request classes bind from the body.
    /// </summary>
    [ApiController]
    [Route("[controller]")]
    public class DashBoardController : IxtenexApiController
    {
        private readonly IDashBoardService _dashBoardService;
        private readonly ILogger<DashBoardController> _logger;

        public DashBoardController(IDashBoardService dashBoardService, ILogger<DashBoardController> logger)
        {
            _dashBoardService = dashBoardService;
            _logger = logger;
        }

        [HttpGet("GetDashBoardDetails")]
        [Authorize]
        public async Task<IActionResult> GetDashBoardDetails([FromQuery] DashBoardRequest dashBoard)
        {
            try
            {
                // When binding or annotations on DashBoardRequest fail, the base controller's
                // validation response is returned and the service is never called.
                if (!ModelState.IsValid)
                    return HandleModelValidation();

                var result = await _dashBoardService.GetDashBoardDetails(dashBoard);
                // A null result becomes a 404 here, whereas GetNotification and GetAllNotification
                // answer a null result with status 200 and a not-found body.
                if (result == null)
                    return NotFound(ApiResponse.NotFound());
                return Ok(ApiResponse.UnSerializedSuccessResponse(result));
            }
            catch (SqlException ex)
            {
                // SqlException has to be caught before Exception, because C# rejects a specific
                // catch placed after the general one; database errors become 400 with the
                // ExtractError text rather than 500.
                _logger.LogError($"SQL Exception occurred {ex}");
                return BadRequest(ApiResponse.Failure((int)ResultType.ExceptionError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting DashBoard Details failed {ex}");
                var apiResponseFail = ApiResponse.Failure((int)ResultType.CommonError, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, apiResponseFail);
            }
        }


        /// <summary>
        /// type defaults to 0 when it is absent from the query; be has no default, so a missing
        /// value also binds as 0.
        /// </summary>
        [Authorize]
        [HttpGet("GetNotification")]
        public async Task<IActionResult> GetNotification(int be, int type = 0)
        {
            try
            {
                var result = await _dashBoardService.GetNotification(be, type);
                // A null result is still reported with status 200, so clients must inspect the
                // envelope rather than the HTTP status.
                if (result == null)
                    return Ok(ApiResponse.NotFound());

                return Ok(ApiResponse.Success(result));
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred: {ex}");
                return BadRequest(ApiResponse.Failure((int)ResultType.ExceptionError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                 _logger.LogError($"Getting Notification details Failed: {ex}");
                var apiResponseFail = ApiResponse.Failure((int)ResultType.CommonError, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, apiResponseFail);
            }
        }
        [HttpPost("UpdateNotification")]
        [Authorize]
        public async Task<IActionResult> UpdateNotification(UpdateNotificationRequest request)
        {

            try
            {
                // A TransId of 0 passes and only negative values fail, while NotificationType must
                // be at least 1. If both are bad, the TransId message wins: TransId -1 with
                // NotificationType 0 returns "Please provide a valid TransId.".
                if (request.TransId < 0 || request.NotificationType <= 0)
                {
                    var errorMsg = request.TransId < 0
                        ? "Please provide a valid TransId."
                        : "Please provide a valid NotificationType.";
                    return BadRequest(ApiResponse.Failure((int)ResultType.RequestError, errorMsg));
                }

                var result = await _dashBoardService.UpdateNotification(request);

                // The service reports its outcome through ErrorType rather than exceptions:
                // Duplicate gives 409, Database and Validation give 400, and any other value,
                // including success, gives 201.
                switch (result.ErrorType)
                {
                    case DBError.Duplicate:
                        return Conflict(ApiResponse.Failure(result.OutputId, result.OutputMessage));
                    case DBError.Database:
                        _logger.LogError("Database error occurred: " + result.OutputMessage);
                        // Only the Database branch logs and passes the message through
                        // ExtractMessage; Duplicate and Validation messages are returned
                        // unchanged.
                        return BadRequest(ApiResponse.Failure(result.OutputId, result.OutputMessage.ExtractMessage()));
                    case DBError.Validation:
                        return BadRequest(ApiResponse.Failure(result.OutputId, result.OutputMessage));
                    default:
                        var apiResponse = ApiResponse.Created(result.OutputMessage, result.OutputId);
                        // CreatedAtAction points back at this same action, with the service's
                        // OutputMessage and OutputId in the body.
                        return CreatedAtAction(nameof(UpdateNotification), apiResponse);
                }
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred {ex}");
                return BadRequest(ApiResponse.Failure((int)ResultType.ExceptionError, ex.ExtractError()));
            }

            catch (Exception ex)
            {
                _logger.LogError($"Updating Notification Status failed.{ex}");
                var apiResponseFail = ApiResponse.Failure((int)ResultType.CommonError, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, apiResponseFail);
            }

        }
        /// <summary>
        /// Same lookup shape as GetNotification but with no type filter, and a fixed success
        /// message in the envelope.
        /// </summary>
        [Authorize]
        [HttpGet("GetAllNotification")]
        public async Task<IActionResult> GetAllNotification(int be)
        {
            try
            {
                var result = await _dashBoardService.GetAllNotification(be);

                if (result == null)
                    return Ok(ApiResponse.NotFound());

                return Ok(ApiResponse.Success(result, "Notification details Retrieved"));
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred: {ex}");
                return BadRequest(ApiResponse.Failure((int)ResultType.ExceptionError, ex.ExtractError()));

            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting Notification details Failed: {ex}");
                var apiResponseFail = ApiResponse.Failure((int)ResultType.CommonError, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, apiResponseFail);
            }
        }


        /// <summary>
        /// Validation and the ErrorType mapping are identical to UpdateNotification; only the
        /// service method and the CreatedAtAction target differ, so the two must change in step.
        /// </summary>
        [HttpPost("UpdateNotificationStatus")]
        [Authorize]
        public async Task<IActionResult> UpdateNotificationStatus(UpdateNotificationRequest request)
        {

            try
            {
                if (request.TransId < 0 || request.NotificationType <= 0)
                {
                    var errorMsg = request.TransId < 0
                        ? "Please provide a valid TransId."
                        : "Please provide a valid NotificationType.";
                    return BadRequest(ApiResponse.Failure((int)ResultType.RequestError, errorMsg));
                }

                var result = await _dashBoardService.UpdateNotificationStatus(request);

                switch (result.ErrorType)
                {
                    case DBError.Duplicate:
                        return Conflict(ApiResponse.Failure(result.OutputId, result.OutputMessage));
                    case DBError.Database:
                        _logger.LogError("Database error occurred: " + result.OutputMessage);
                        return BadRequest(ApiResponse.Failure(result.OutputId, result.OutputMessage.ExtractMessage()));
                    case DBError.Validation:
                        return BadRequest(ApiResponse.Failure(result.OutputId, result.OutputMessage));
                    default:
                        var apiResponse = ApiResponse.Created(result.OutputMessage, result.OutputId);
                        return CreatedAtAction(nameof(UpdateNotificationStatus), apiResponse);
                }
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred {ex}");
                return BadRequest(ApiResponse.Failure((int)ResultType.ExceptionError, ex.ExtractError()));
            }

            catch (Exception ex)
            {
                _logger.LogError($"Updating Notification Status failed.{ex}");
                var apiResponseFail = ApiResponse.Failure((int)ResultType.CommonError, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, apiResponseFail);
            }
        }
    }
}
