/*
 * Exposes vendor endpoints for upserting vendors, checking an email, listing tags, uploading and
 * deleting attachments, listing approval-pending and PR vendors, and approving vendors. Each
 * action first validates its input, through ModelState or explicit field checks, then awaits one
 * IVendorService call. It then maps the returned ErrorType, a null list or an output id to an HTTP
 * status wrapped in an ApiResponse envelope. Every action shares one exception pattern: a
 * SqlException becomes 400 with ResponseCodes.SqlError, and any other exception is logged and
 * returned as 500 with ResponseCodes.ExceptionCode. The approval and PR listing endpoints carry
 * [Authorize].
 */
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Services;
using Microsoft.AspNetCore.Mvc;
using Ixtenex.Service.Common.Controller;
using System.Data.SqlClient;
using Ixtenex.Service.Common.Extension;
using Ixtenex.Service.Common.Services;
using Ixtenex.Service.Common.UtilityManager;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.Constants;
using Ixtenex.Service.Common.Enums;
using Microsoft.AspNetCore.Authorization;

namespace Ixtenex.Quantum.Api.Controllers
{
    [Route("[controller]")]
    [ApiController]
    public class VendorController : IxtenexApiController
    {
        /// <summary>
        /// Performs all vendor reads and writes; every action in this controller delegates to one
        /// of its methods.
        /// </summary>
        private readonly IVendorService _vendorService;
        private readonly ILogger<VendorController> _logger;
        private readonly IDefaultDbService _defaultDbService;


        public VendorController(IVendorService vendorService, ILogger<VendorController> logger, IDefaultDbService defaultDbService)
        {
            _vendorService = vendorService;
            _logger = logger;
            _defaultDbService = defaultDbService;
        }

        /// <summary>
        /// Creates or updates a vendor and translates the service's ErrorType into a response. The
        /// OutputId and OutputMessage from the service are passed to the client as the envelope's
        /// code and text.
        /// </summary>
        [HttpPost("UpsertVendor")]
        public async Task<IActionResult> UpsertVendor(VendorRequest request)
        {
            try
            {
                if (!ModelState.IsValid)
                {
                    return HandleModelValidation();
                }
                var response = await _vendorService.UpsertVendor(request);

                switch (response.ErrorType)
                {
                    case ErrorType.NotFound:
                        // A NotFound from the service is reported as 409 Conflict, not 404.
                        return Conflict(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case ErrorType.InternalError:
                        // The raw database message is logged in full, while the client only
                        // receives what Utils.ExtractMessage pulls out of it.
                        _logger.LogError("Database error occurred: " + response.OutputMessage);
                        return BadRequest(ApiResponse.Failure(response.OutputId, Utils.ExtractMessage(response.OutputMessage)));
                    case ErrorType.ValidationError:
                        return BadRequest(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case ErrorType.UnknownError:
                        // UnknownError is still returned through CreatedAtAction like a success,
                        // but with a failure envelope carrying ExceptionCode and the service's
                        // output id.
                        var unknownResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, response.OutputMessage, response.OutputId);
                        return CreatedAtAction("UpsertVendor", unknownResponse);
                    default:
                        // Any ErrorType not listed above, including the success case, yields 201
                        // with the output message and id.
                        var apiResponse = ApiResponse.Created(response.OutputMessage, response.OutputId);
                        return CreatedAtAction("UpsertVendor", apiResponse);
                }

            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Vendor Upsertion failed.{ex}");
                var apiResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, apiResponse);

            }

        }

        /// <summary>
        /// Reports whether a vendor email is taken. An OutputId of 1 from the service means the
        /// email exists and becomes 409 with the fixed code -2. Any other id, for example 0,
        /// returns 200 with the service message and no data.
        /// </summary>
        [HttpGet("CheckVendorEmail")]
        public async Task<IActionResult> CheckVendorEmail([FromQuery] VendorEmailCheckRequest request)
        {

            try
            {
                if (!ModelState.IsValid)
                {
                    return HandleModelValidation();
                }
                var response = await _vendorService.CheckVendorEmail(request);

                if (response.OutputId == 1)
                {
                    return Conflict(ApiResponse.Failure(-2, response.OutputMessage));
                }

                return Ok(ApiResponse.Success(null, response.OutputMessage));
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Checking if Vendor Email exists failed:{ex}");
                var apiResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, apiResponse);
            }
        }

        /// <summary>
        /// Returns the default tag list for the requested TagId, logging that id with every
        /// failure.
        /// </summary>
        [HttpGet("GetDefaultTagList")]
        public async Task<IActionResult> GetDefaultTagList([FromQuery] TagListRequest tagListRequest)
        {
            try
            {
                if (!ModelState.IsValid)
                {
                    return HandleModelValidation();
                }
                var list = await _vendorService.GetDefaultTagList(tagListRequest);

                // A null list from the service is answered with HTTP 200 and a NotFound envelope,
                // so clients must read the envelope rather than the status code.
                if (list == null)
                {
                    return Ok(ApiResponse.NotFound(null));
                }

                return Ok(ApiResponse.Success(list, null));
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred For Tag Id:{tagListRequest.TagId}: {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (ArgumentException ex)
            {
                _logger.LogError($"Argument Exception occurred For Tag Id:{tagListRequest.TagId}: {ex}");
                return NotFound(ApiResponse.NotFound(ex.Message));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting List Failed For Tag Id:{tagListRequest.TagId}: {ex}");
                var apiResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, apiResponse);
            }
        }

        /// <summary>
        /// Takes the attachment request from form data so files can arrive as multipart content.
        /// </summary>
        [HttpPost("UploadVendorAttachments")]
        public async Task<IActionResult> UploadVendorAttachments([FromForm] TransactionAttachmentRequest request)
        {
            try
            {
                if (!ModelState.IsValid)
                {
                    return HandleModelValidation();
                }
                var response = await _vendorService.UploadTransactionAttachments(request);

                // This service result uses Message and Result rather than OutputMessage and
                // OutputId. Failures get fixed codes: -1 for database errors, ExceptionCode for
                // unknown ones and 0 for validation. NotFound has no case here and falls to the
                // created response.
                switch (response.ErrorType)
                {
                    case ErrorType.InternalError:
                        _logger.LogError("Database error occurred: " + response.Message);
                        return BadRequest(ApiResponse.Failure(-1, Utils.ExtractMessage(response.Message), response.Result));
                    case ErrorType.UnknownError:
                        return BadRequest(ApiResponse.Failure(ResponseCodes.ExceptionCode, response.Message, response.Result));
                    case ErrorType.ValidationError:
                        return BadRequest(ApiResponse.Failure(0, response.Message, response.Result));
                    default:
                        var apiResponse = ApiResponse.Created(response.Message, response.Result);
                        return CreatedAtAction("UploadVendorAttachments", apiResponse);
                }

            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"An error occurred while processing the Vendor Attachment Upload request {ex}");
                var apiResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, apiResponse);

            }

        }

        [HttpDelete("DeleteVendorAttachments")]
        public async Task<IActionResult> DeleteVendorAttachments(DeleteTransactionAttachments deleteRequest)
        {
            try
            {

                // The fields are checked by hand rather than through ModelState. TransId and SlNo
                // must be at least 1, while DocType may be 0.
                if (deleteRequest.TransId <= 0 || deleteRequest.DocType < 0 || deleteRequest.SlNo <= 0)
                {
                    // The ternary reports only the first bad field in TransId, DocType, SlNo
                    // order. For example, TransId 5, DocType -1 and SlNo 0 yields "Please provide
                    // a valid DocType."
                    var error = deleteRequest.TransId <= 0 ? "Please provide a valid TransId." :
                            deleteRequest.DocType < 0 ? "Please provide a valid DocType." :
                            "Please provide a valid SlNo.";
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, error));
                }

                var response = await _vendorService.DeleteTransactionAttachments(deleteRequest);

                // Only validation and internal errors are mapped. Any other ErrorType, such as
                // NotFound or UnknownError, falls through to the 200 Delete response.
                switch (response.ErrorType)
                {
                    case ErrorType.ValidationError:
                        return BadRequest(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case ErrorType.InternalError:
                        _logger.LogError("Database error occurred: " + response.OutputMessage);
                        return BadRequest(ApiResponse.Failure(response.OutputId, Utils.ExtractMessage(response.OutputMessage)));
                }

                return Ok(ApiResponse.Delete(response.OutputId, response.OutputMessage));
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Deleting Vendor Attachments Failed {ex}");
                var apiResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, apiResponse);

            }

        }

        /// <summary>
        /// Lists vendors awaiting approval for the given be value. The search text defaults to an
        /// empty string, and no ModelState check is made.
        /// </summary>
        [Authorize]
        [HttpGet("GetVendorApprovalPending")]
        public async Task<IActionResult> GetVendorApprovalPending(int be, string search = "")
        {
            try
            {
                var list = await _vendorService.GetVendorApprovalPending(be, search);

                // As with the tag list, null becomes 200 with a NotFound envelope.
                if (list == null)
                {
                    return Ok(ApiResponse.NotFound(null));
                }

                return Ok(ApiResponse.Success(list, null));

            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred: {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting Vendor Approval Pending List Failed: {ex}");
                var apiResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, apiResponse);
            }
        }

        /// <summary>
        /// Lists vendors for a purchase requisition; HeaderId_PR must be positive before the
        /// service is called.
        /// </summary>
        [Authorize]
        [HttpGet("GetPRVendorList")]
        public async Task<IActionResult> GetPRVendorList([FromQuery] PRVendorRequest request)
        {
            try
            {
                if (request.HeaderId_PR <= 0)
                {
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Please provide PR."));
                }

                var list = await _vendorService.GetPRVendorList(request);

                if (list == null)
                {
                    return Ok(ApiResponse.NotFound(null));
                }

                return Ok(ApiResponse.Success(list, null));

            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred: {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting PRVendor List Failed: {ex}");
                var apiResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, apiResponse);
            }
        }

        /// <summary>
        /// Approves or otherwise updates a vendor's status after ModelState and explicit field
        /// checks, then maps the result exactly as UpsertVendor does.
        /// </summary>
        [HttpPost("VendorApprove")]
        [Authorize]
        public async Task<IActionResult> VendorApprove(VendorApproveRequest request)
        {
            try
            {
                if (!ModelState.IsValid)
                {
                    return HandleModelValidation();
                }

                // Id is tested first, so a request with Id 0 and Status 0 gets "Please provide a
                // valid Id."
                if (request.Id <= 0 || request.Status <= 0)
                {
                    var error = request.Id <= 0 ? "Please provide a valid Id." :
                            "Please provide Status.";
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, error));
                }

                // A Status of 1 additionally requires a non-empty LoginLink; other positive
                // statuses may omit it.
                if (request.Status == 1 && string.IsNullOrEmpty(request.LoginLink))
                {
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "LoginLink Mandatory for Approval"));
                }

                var response = await _vendorService.VendorApprove(request);

                switch (response.ErrorType)
                {
                    case ErrorType.NotFound:
                        return Conflict(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case ErrorType.InternalError:
                        _logger.LogError("Database error occurred: " + response.OutputMessage);
                        return BadRequest(ApiResponse.Failure(response.OutputId, Utils.ExtractMessage(response.OutputMessage)));
                    case ErrorType.ValidationError:
                        return BadRequest(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    // UnknownError again goes through CreatedAtAction with a failure envelope,
                    // mirroring UpsertVendor.
                    case ErrorType.UnknownError:
                        var unknownResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, response.OutputMessage, response.OutputId);
                        return CreatedAtAction("VendorApprove", unknownResponse);
                    default:
                        var apiResponse = ApiResponse.Created(response.OutputMessage, response.OutputId);
                        return CreatedAtAction("VendorApprove", apiResponse);
                }

            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Vendor Approval failed.{ex}");
                var apiResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, apiResponse);

            }
        }
    }
}
