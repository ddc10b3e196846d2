/*
 * Authorized GSG transaction endpoints: document numbers, summaries, details, deletion, and saving
 * orders, wish lists and carts. Each action checks its input, passes the work to one of two
 * injected services and turns the result into an ApiResponse with a status code. The delete and
 * save actions read an ErrorType from the service reply and switch on it; any value no case
 * matches falls through to the success reply. Every action catches SqlException before the general
 * Exception. It answers 400 with the SQL error code for database faults and 500 with the exception
 * code for anything else.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Ixtenex.Quantum.Api.Enums;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Services;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.Constants;
using Ixtenex.Service.Common.CommonService;
using Ixtenex.Service.Common.Controller;
using Ixtenex.Service.Common.Enums;
using Ixtenex.Service.Common.Extension;
using Ixtenex.Service.Common.UtilityManager;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.SqlClient;
namespace Ixtenex.Quantum.Api.Controllers
{
    [Route("[controller]")]
    [ApiController]
    [DisableInProduction]
    public class GsgTransactionController : IxtenexApiController
    {
        /// <summary>
        /// Serves summaries, details, deletion and the three save actions; GetDocNo uses the common
        /// service below instead.
        /// </summary>
        private readonly IGsgTransactionService _transactionService;
        private readonly ILogger<GsgTransactionController> _logger;
        /// <summary>
        /// Used only by GetDocNo.
        /// </summary>
        private readonly ITransactionService _commonTransactionService;

        public GsgTransactionController(IGsgTransactionService transactionService, ILogger<GsgTransactionController> logger, ITransactionService commonTransactionService)
        {
            _transactionService = transactionService;
            _logger = logger;
            _commonTransactionService = commonTransactionService;
        }
        [HttpGet("GetDocNo")]
        [Authorize]
        public async Task<IActionResult> GetDocNo([Required] int docType, int transid, [Required] int bE, int type)
        {
            try
            {

                if (docType <= 0 || bE <= 0 || type < 0 || type > 3 || (type == 3 && transid <= 0))
                {
                    // Only the first failing check is reported, in the order docType, bE, type,
                    // transid. So docType=0 with bE=0 returns just the DocType message.
                    string message = docType <= 0
                        ? "Please provide valid DocType."
                        : bE <= 0
                            ? "Please provide valid Business Entity."
                            : type < 0 || type > 3 ? "Type must be 1 (New), 2 (Previous), or 3 (Next)." : "Transid is mandatory when type is 3.";

                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, message));
                }

                var result = await _commonTransactionService.GetDocNo(docType, transid, bE, type);
                
                // A null result gives a 404 here, whereas GetTransactionSummary answers a null
                // with 200 and a not-found body.
                if (result == null)
                {
                    return NotFound(ApiResponse.NotFound());
                }
                
                return Ok(ApiResponse.Success(result));
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting DocNo Failed {ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }


        [Authorize]
        [HttpGet("GetTransactionSummary")]
        public async Task<IActionResult> GetTransactionSummary([FromQuery] GsgSummaryRequest summaryRequest)
        {
            try
            {
                // IsDefined accepts only named GsgDocType members, so a number that binds but
                // matches no member is rejected here, before the service is called.
                if (!Enum.IsDefined(typeof(GsgDocType), summaryRequest.DocType))
                {
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Please provide valid DocType."));
                }

                var summaryList = await _transactionService.GetTransactionSummary(summaryRequest);
                
                // Null means nothing was found, yet the status stays 200 and the body carries the
                // not-found payload.
                if(summaryList == null)
                {
                    return Ok(ApiResponse.NotFound());
                }
                
                return Ok(ApiResponse.Success(summaryList, $"{summaryRequest.DocType} Summary retrieved."));
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                // summaryRequest is also read inside the catch, so the log line names the document
                // type that failed.
                _logger.LogError($"Getting {summaryRequest.DocType} Summary Failed {ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        [HttpGet("GetTransactionDetails")]
        [Authorize]
        public async Task<IActionResult> GetTransactionDetails([Required] int id, [Required] GsgDocType docType, int be)
        {
            try
            {
                if (id <= 0 || !Enum.IsDefined(typeof(GsgDocType), docType))
                {
                    // id is reported before docType when both are invalid.
                    string message = (id <= 0 ? "Please provide Id." : "Please provide valid DocType.");
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, message));
                }

                var details = await _transactionService.GetTransactionDetails(id, docType, be);

                // The reply is "does not exist" when no result comes back, when no result sets
                // come back and when every result set has zero rows, so a header with no lines
                // still counts as found.
                if ((details?.Tables.Count ?? 0) == 0 || details.Tables.Cast<DataTable>().All(table => table?.Rows.Count == 0))
                {
                    // Unlike the other failures, this reply uses the literal code 0 rather than a
                    // ResponseCodes constant, and it is sent with status 400.
                    return BadRequest(ApiResponse.Failure(0, $"{docType} details does not exist."));
                }
                
                return Ok(ApiResponse.Success(details, $"{docType} Details retrieved"));
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting {docType} Details failed {ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        [Authorize]
        [HttpDelete("DeleteTransaction")]
        public async Task<IActionResult> DeleteTransaction(DeleteGsgTransactionRequest request)
        {
            try
            {
                if (request.IdCollection == null || request.IdCollection.Count == 0 || !Enum.IsDefined(typeof(GsgDocType), request.DocType))
                {

                    // The DocType message wins whenever DocType is invalid, even though the Id
                    // collection is tested first in the condition above. An empty list with a bad
                    // DocType therefore reports the DocType.
                    string message = !Enum.IsDefined(typeof(GsgDocType), request.DocType) ? "Please provide a valid DocType." : "Please provide valid Id(s) for deletion.";
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, message));
                }

                var response = await _transactionService.DeleteTransaction(request);

                // Conflict maps to 409, and Internal and External both map to 400. Any other
                // ErrorType, including one the service uses for success, reaches the 200 Delete
                // reply after the switch.
                switch (response.ErrorType)
                {
                    case ErrorType.Conflict:
                        return Conflict(ApiResponse.Failure(response.OutputId, response.OutputMessage));

                    case ErrorType.Internal:
                        // The full database message goes to the log, while the client receives
                        // only what Utils.ExtractMessage returns from it.
                        _logger.LogError("Database error occurred: " + response.OutputMessage);
                        return BadRequest(ApiResponse.Failure(response.OutputId, Utils.ExtractMessage(response.OutputMessage)));

                    case ErrorType.External:
                        // External messages are passed to the client unchanged.
                        return BadRequest(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                }

                return Ok(ApiResponse.Delete(response.OutputId, response.OutputMessage));
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred For DocType:{request.DocType}: {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (ArgumentException argEx)
            {
                _logger.LogError($"Argument Exception occurred For DocType:{request.DocType}: {argEx}");
                return NotFound(ApiResponse.NotFound(argEx.Message));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Deleting Failed For DocType:{request.DocType}:{ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        [HttpPost("UpsertOrder")]
        [Authorize]
        public async Task<IActionResult> UpsertOrder(OrderRequest request)
        {
            try
            {
                // With ApiController, an invalid model is normally rejected with a 400 before the
                // action runs. This branch is reached only when that automatic reply is turned
                // off, and the inherited HandleModelValidation then builds the response.
                if (!ModelState.IsValid)
                {
                    return HandleModelValidation();
                }

                var response = await _transactionService.UpsertOrder(request);

                switch (response.ErrorType)
                {
                    case ErrorType.Conflict:
                        return Conflict(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    
                    case ErrorType.Internal:
                        _logger.LogError("Database error occurred: " + response.OutputMessage);
                        return BadRequest(ApiResponse.Failure(response.OutputId, Utils.ExtractMessage(response.OutputMessage)));

                    case ErrorType.External:
                        return BadRequest(ApiResponse.Failure(response.OutputId, response.OutputMessage));

                    // Of the three save actions, only the order action handles Warning separately;
                    // wish list and cart warnings fall through to their plain Created reply.
                    case ErrorType.Warning:
                        // A warning still saves the record. The body is built with Failure and the
                        // exception code but keeps OutputId, so the client sees a 201 with a
                        // failure-shaped payload that still carries the new id.
                        var warningResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, response.OutputMessage, response.OutputId);
                        // CreatedAtAction points the Location header at this same UpsertOrder
                        // route, which has no route values.
                        return CreatedAtAction(nameof(UpsertOrder), warningResponse);
                }

                // The success reply takes the message first and the id second, the reverse of the
                // Failure calls above.
                var successResponse = ApiResponse.Created(response.OutputMessage, response.OutputId);
                return CreatedAtAction(nameof(UpsertOrder), successResponse);
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Order Upsertion failed.{ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        [HttpPost("UpsertWishList")]
        [Authorize]
        public async Task<IActionResult> UpsertWishList(WishListRequest request)
        {
            try
            {
                if (!ModelState.IsValid)
                {
                    return HandleModelValidation();
                }

                var response = await _transactionService.UpsertWishList(request);
                
                // There is no Warning case here, so a warning from the service produces the normal
                // 201 Created reply.
                switch (response.ErrorType)
                {
                    case ErrorType.Conflict:
                        return Conflict(ApiResponse.Failure(response.OutputId, response.OutputMessage));

                    case ErrorType.Internal:
                        _logger.LogError("Database error occurred: " + response.OutputMessage);
                        return BadRequest(ApiResponse.Failure(response.OutputId, Utils.ExtractMessage(response.OutputMessage)));

                    case ErrorType.External:
                        return BadRequest(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                }

                var successResponse = ApiResponse.Created(response.OutputMessage, response.OutputId);
                // As with orders, the Location header points back at this save action's own route.
                return CreatedAtAction(nameof(UpsertWishList), successResponse);
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"WishList Upsertion failed.{ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        [HttpPost("UpsertCart")]
        [Authorize]
        public async Task<IActionResult> UpsertCart(CartRequest request)
        {
            try
            {
                if (!ModelState.IsValid)
                {
                    return HandleModelValidation();
                }

                // Cart saves follow the same reply mapping as wish lists, with Conflict, Internal
                // and External as the only non-success cases.
                var response = await _transactionService.UpsertCart(request);
                
                switch (response.ErrorType)
                {
                    case ErrorType.Conflict:
                        return Conflict(ApiResponse.Failure(response.OutputId, response.OutputMessage));

                    case ErrorType.Internal:
                        _logger.LogError("Database error occurred: " + response.OutputMessage);
                        // Internal errors are logged in full and shortened for the client, the
                        // same as in the other save actions.
                        return BadRequest(ApiResponse.Failure(response.OutputId, Utils.ExtractMessage(response.OutputMessage)));

                    case ErrorType.External:
                        return BadRequest(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                }

                var successResponse = ApiResponse.Created(response.OutputMessage, response.OutputId);
                return CreatedAtAction(nameof(UpsertCart), successResponse);
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                // The log line marks cart failures so they can be told apart from order and wish
                // list failures in the shared log.
                _logger.LogError($"Cart Upsertion failed.{ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }
    }
}
