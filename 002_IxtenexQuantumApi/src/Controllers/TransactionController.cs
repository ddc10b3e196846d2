/*
 * Serves the transaction endpoints: document numbers, summaries, details, lists, deletes,
 * attachments, purchase requests, quotations, purchase orders, invoices and invoice requests. Each
 * action checks its input, either with explicit range and enum tests or with ModelState. It then
 * awaits one call on the injected transaction service and wraps the outcome in an ApiResponse
 * inside an HTTP result. Most read actions return 200 with the data, or 200 with a not-found
 * payload when the service returns null. Write actions switch on the ErrorType of the service
 * response to choose Conflict, BadRequest, Ok or CreatedAtAction. Exceptions are split by type:
 * SqlException becomes a 400 with the SQL error code, ArgumentException becomes a 404 in some
 * actions, and anything else is logged and becomes a 500.
 */
namespace Ixtenex.Quantum.Api.Controllers
{
    using Enums;
    using FluentValidation;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.Logging;
    using Models;
    using Models.APIRequest;
    using Models.APIRequest.Validators;
    using Newtonsoft.Json;
    using Ixtenex.Service.Common.ApiResponse;
    using Ixtenex.Service.Common.Constants;
    using Ixtenex.Service.Common.Controller;
    using Ixtenex.Service.Common.Extension;
    using Ixtenex.Service.Common.UtilityManager;
    using Services;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Text.Json.Nodes;
    using System.Threading.Tasks;

    /// <summary>
    /// Controller for Transactions
    /// </summary>
    /// <seealso cref="IxtenexApiController" />
    [Route("[controller]")]
    [ApiController]
    public class TransactionController(ITransactionService transactionService, ILogger<TransactionController> logger) : IxtenexApiController
    {
        /// <summary>
        /// Every action delegates its work to this one dependency, and the controller does no data
        /// access of its own. All result objects, ErrorType values and exceptions handled below
        /// come back from these service calls.
        /// </summary>
        private readonly ITransactionService _transactionService = transactionService;
        /// <summary>
        /// Used in the catch blocks and in the DatabaseError branches. The messages interpolate the
        /// exception object, so its full ToString text, including the stack trace, goes into the
        /// log.
        /// </summary>
        private readonly ILogger<TransactionController> _logger = logger;

        /// <summary>
        /// Retrieves a DocNo based on the provided DocType,.
        /// </summary>
        /// <param name="docType">The DocType for which to retrieve the DocNo.</param>
        /// <param name="transid">Mandatory if type 3</param>
        /// <param name="bE">Business Entity</param>
        /// <param name="type">1-New,2-Pre,3-Next</param>
        /// <returns>
        /// An IActionResult containing the DataTable or appropriate error response.
        /// </returns>
        [HttpGet("GetDocNo")]
        [Authorize]
        public async Task<IActionResult> GetDocNo([Required] int docType, int transid, [Required] int bE, int type)
        {
            // Catches run from SqlException to the general Exception, and C# requires the more
            // specific type to come first. Database failures therefore get a 400 with the SQL
            // code, while every other failure becomes a 500.
            try
            {
                // The rules are: docType and bE must be positive, and type must lie between 0 and
                // 3. A type of 0 passes, because only values below 0 or above 3 are rejected.
                // transid matters only when type is 3. Example: docType=5, bE=2, type=3, transid=0
                // fails on the last clause. The same values with type=1 pass, whatever transid is.
                if (docType <= 0 || bE <= 0 || type < 0 || type > 3 || (type == 3 && transid <= 0))
                {
                    // The chained conditional reports only the first failing rule, in the same
                    // order as the test above. With docType=0 and bE=0 together, only the DocType
                    // message is returned. With type=3 and transid=0 but valid docType and bE, the
                    // first three tests are false and the final message is chosen.
                    string validationError = docType <= 0 ? "Please provide valid DocType." :
                                             bE <= 0 ? "Please provide valid Business Entity." :
                                             (type < 0 || type > 3) ? "Type must be 1 (New), 2 (Previous), or 3 (Next)." :
                                             "Transid is mandatory when type is 3.";
                    // The HTTP status is 400, and the body separately carries
                    // ResponseCodes.BadRequestCode together with the chosen message.
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, validationError));
                }

                // transid is forwarded unchanged for every type. For types 0, 1 and 2 it is never
                // checked, so the service may receive 0 or a negative value.
                var result = await _transactionService.GetDocNo(docType, transid, bE, type);

                // Unlike the other read actions in this controller, a null result here gives a
                // real HTTP 404 rather than a 200 that carries a not-found payload. Clients of
                // this endpoint see a different status for the same condition.
                if (result == null)
                    return NotFound(ApiResponse.NotFound());

                // A non-null result is wrapped through ApiResponse.Success with no custom message,
                // unlike the summary and details actions, which pass their own text.
                return Ok(ApiResponse.Success(result));
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred {ex}");
                // SQL failures map to 400, not 500. The body carries ResponseCodes.SqlError and
                // the text returned by the ExtractError extension on the exception.
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting DocNo Failed {ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                // Any non-SQL exception becomes a 500 with ResponseCodes.ExceptionCode, so a
                // client can tell it apart from the SqlError 400 above by both status and body
                // code.
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        /// <summary>
        /// Retrieves the Transaction Dashboard
        /// </summary>
        /// <param name="summaryRequest" >The request containing necessary fields</param>
        /// <returns>
        /// An IActionResult containing a message and true if successfully get .
        /// </returns>
        [Authorize]
        [HttpGet("GetTransactionSummary")]
        public async Task<IActionResult> GetTransactionSummary([FromQuery] SummaryRequest summaryRequest)
        {
            // When DocType is absent from the query, ModelState has no entry under that key. The
            // ?. lookup then yields null, and null > 0 is false, so the decision falls to
            // Enum.IsDefined on the unchanged default value.
            try
            {
                // Model binding turns an undefined number such as 999 into a ModelState error on
                // DocType and leaves it at its default (Vendor), so that error is checked with the value.
                if (ModelState[nameof(summaryRequest.DocType)]?.Errors.Count > 0 || !Enum.IsDefined(typeof(DocType), summaryRequest.DocType))
                {
                    // One message covers both a binding error and a value that parsed but is not a
                    // defined member, so the two causes look alike to the caller.
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Please provide valid DocType."));
                }

                // Only DocType is checked before the call. Every other field of the request
                // reaches the service exactly as it was bound from the query string.
                var result = await _transactionService.GetTransactionSummary(summaryRequest);

                // A null result is returned with status 200 and the not-found payload, so clients
                // must read the body to notice that nothing was found.
                if (result == null)
                    return Ok(ApiResponse.NotFound());

                // The message interpolates the enum member's name. For example, DocType.Quotation
                // produces "Quotation Summary retrieved."
                return Ok(ApiResponse.Success(result, $"{summaryRequest.DocType} Summary retrieved."));
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                // The log line names the requested DocType, so failures of this endpoint can be
                // told apart per document type.
                _logger.LogError($"Getting {summaryRequest.DocType} Summary Failed {ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        /// <summary>
        /// Retrieves Transaction Details based on provided Id, docType, and optional Bu and Revision filters.
        /// </summary>
        /// <param name="id">
        /// The unique identifier used to filter the Transaction. Typically used for searching.
        /// </param>
        /// <param name="docType">
        /// The type of document being requested.
        /// </param>
        /// <param name="be">
        /// Business Entity
        /// </param>
        /// <param name="revision">
        /// (Optional) Revision filter to fetch a list of contracts corresponding to a specific revision.
        /// </param>
        /// <returns>
        /// An IActionResult containing the details or an appropriate error response.
        /// </returns>
        [HttpGet("GetTransactionDetails")]
        [Authorize]
        public async Task<IActionResult> GetTransactionDetails(
            [Required] int id,
            [Required] DocType docType,
            int be,
            int? revision)
        {
            // Validation runs before the service call, so a request rejected here never touches
            // the database.
            try
            {
                // The DocType parameter is bound from the query string; an undefined number fails
                // its binding (a ModelState error on docType) and leaves the default, so both are
                // checked here and not only by the Required attribute.
                if (id <= 0 || ModelState[nameof(docType)]?.Errors.Count > 0 || !Enum.IsDefined(typeof(DocType), docType))
                {
                    // id is tested first, so a request with id=0 and an undefined docType reports
                    // only "Please provide Id."
                    string validationError = id <= 0 ? "Please provide Id." : "Please provide valid DocType.";
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, validationError));
                }

                // be and revision are forwarded without checks. An omitted be arrives as 0, and an
                // omitted revision stays null.
                var result = await _transactionService.GetTransactionDetails(id, docType, be, revision);
                // A result counts as missing when there is none, when it has no tables or when
                // every table it holds has no rows, so a set made only of empty tables gets a 400
                // with code 0 here rather than a success with empty data.
                if ((result?.Tables.Count ?? 0) == 0 || result.Tables.Cast<System.Data.DataTable>().All(table => table?.Rows.Count == 0))
                {
                    // A null entry in Tables makes table?.Rows.Count == 0 evaluate to false. A set
                    // holding one null table and one empty table therefore does not count as
                    // missing and goes on to the success branch. The failure code here is the
                    // literal 0 rather than a ResponseCodes constant.
                    return BadRequest(ApiResponse.Failure(0, $"{docType} details does not exist."));
                }
                // The message uses the enum name. For example, DocType.Quotation gives "Quotation
                // Details retrieved".
                return Ok(ApiResponse.Success(result, $"{docType} Details retrieved"));
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                // docType is a bound parameter, so it is available in the catch block for the log
                // line, even when the failure happened inside the service.
                _logger.LogError($"Getting {docType} Details failed {ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        /// <summary>
        /// Retrieves the Transaction List
        /// </summary>
        /// <param name="request" >The request containing necessary fields</param>
        /// <returns>
        /// An IActionResult containing the list.
        /// </returns>
        [Authorize]
        [HttpGet("GetTransactionList")]
        public async Task<IActionResult> GetTransactionList([FromQuery] TransactionListRequest request)
        {
            // This action follows the same pattern as the summary endpoint. An absent docType
            // leaves no ModelState entry, the ?. lookup gives null, null > 0 is false, and
            // Enum.IsDefined on the default value decides.
            try
            {
                if (ModelState[nameof(request.docType)]?.Errors.Count > 0 || !Enum.IsDefined(typeof(DocType), request.docType))
                {
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Please provide valid DocType."));
                }

                // QuotationHS is the only document type for which this action requires a TransId.
                // For example, docType=QuotationHS with TransId=0 returns 400. Every other type
                // passes whatever TransId holds.
                if (request.docType == DocType.QuotationHS && request.TransId <= 0)
                {
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Please provide valid TransId."));
                }

                // The whole request object, including any paging or filter fields, is passed to
                // the service unchanged.
                var result = await _transactionService.GetTransactionList(request);

                // A null list is returned with status 200 and the not-found payload, not with a
                // 404.
                if (result == null)
                    return Ok(ApiResponse.NotFound());

                return Ok(ApiResponse.Success(result));
            }
            catch (SqlException ex)
            {
                // Each log line in these handlers includes the docType, so failures of the list
                // endpoint can be grouped per document type.
                _logger.LogError($"SQL Exception occurred For :{request.docType}: {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (ArgumentException argEx)
            {
                _logger.LogError($"Argument Exception occurred For:{request.docType}: {argEx}");
                // ArgumentException and its subclasses, such as ArgumentNullException and
                // ArgumentOutOfRangeException, land here and become a 404 whose payload carries
                // the exception message. The catch sits between SqlException and Exception, so it
                // takes priority over the general 500 handler.
                return NotFound(ApiResponse.NotFound(argEx.Message));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting Transaction List Failed For:{request.docType}: {ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        /// <summary>
        /// Deletes a Transaction.
        /// </summary>
        /// <param name="request">
        /// The request containing the Id and DocType of the record to be deleted.
        /// </param>
        /// <returns>
        /// An <see cref="IActionResult"/> containing an <see cref="ApiResponse"/> with the operation status.
        /// </returns>
        [Authorize]
        [HttpDelete("DeleteTransaction")]
        public async Task<IActionResult> DeleteTransaction(DeleteTransactionRequest request)
        {
            // This delete takes a list of ids and a DocType from the request. It runs the same
            // check, call and ErrorType switch as the write actions, but success returns 200
            // rather than 201.
            try
            {
                // The null test comes first, and || short-circuits, so Count is never read on a
                // null list. DocType must be a defined enum member, which is stricter than the
                // attachment delete below.
                if (request.IdCollection is null || request.IdCollection.Count == 0 || !Enum.IsDefined(typeof(DocType), request.DocType))
                {
                    // The message choice reverses the order of the test above, so the DocType
                    // message wins. For example, an empty IdCollection with an undefined DocType
                    // returns "Please provide a valid DocType."
                    string validationError = !Enum.IsDefined(typeof(DocType), request.DocType) ? "Please provide a valid DocType." : "Please provide valid Id(s) for deletion.";
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, validationError));
                }

                // The service result carries an ErrorType plus OutputId and OutputMessage. The
                // switch below turns these into the HTTP outcome.
                var response = await _transactionService.DeleteTransaction(request);

                // Conflict maps to 409, DatabaseError and Validation map to 400, and every other
                // ErrorType value, including TransactionFailed, takes the default success branch.
                switch (response.ErrorType)
                {
                    case Ixtenex.Service.Common.Enums.ErrorType.Conflict:
                        return Conflict(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case Ixtenex.Service.Common.Enums.ErrorType.DatabaseError:
                        {
                            // The full OutputMessage is written to the log before
                            // Utils.ExtractMessage is applied to the text sent back to the client.
                            _logger.LogError("Database error occurred: " + response.OutputMessage);
                            return BadRequest(ApiResponse.Failure(response.OutputId, Utils.ExtractMessage(response.OutputMessage)));
                        }
                    case Ixtenex.Service.Common.Enums.ErrorType.Validation:
                        // Validation failures pass OutputMessage through unchanged, whereas the
                        // DatabaseError branch runs it through Utils.ExtractMessage.
                        return BadRequest(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    default:
                        // A successful delete answers 200 through ApiResponse.Delete, carrying
                        // OutputId and OutputMessage, rather than 201.
                        return Ok(ApiResponse.Delete(response.OutputId, response.OutputMessage));
                }
            }
            catch (SqlException ex)
            {
                // Each log line in these handlers includes the requested DocType, which is
                // available because the request object was bound before the action ran.
                _logger.LogError($"SQL Exception occurred For DocType:{request.DocType}: {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (ArgumentException argEx)
            {
                _logger.LogError($"Argument Exception occurred For DocType:{request.DocType}: {argEx}");
                // As in the list action, an ArgumentException from the service becomes a 404 whose
                // payload holds the exception message.
                return NotFound(ApiResponse.NotFound(argEx.Message));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Deleting Failed For DocType:{request.DocType}:{ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        /// <summary>
        /// Retrieves the document list.
        /// </summary>
        /// <param name="request" >The request containing the list type.</param>
        [Authorize]
        [HttpGet("GetDocList")]
        public async Task<IActionResult> GetDocList([FromQuery] DocListRequest request)
        {
            // Unlike the other read actions, this one also has an ArgumentException handler,
            // mapped to 404.
            try
            {
                // Type must be positive, so 0 and negative values are rejected. There is no upper
                // bound here, so any positive value reaches the service.
                if (request.Type <= 0)
                {
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Please provide valid Type."));
                }

                // The request is passed whole, and any other filters it holds go to the service
                // unchecked.
                var result = await _transactionService.GetDocList(request);

                // A null result gives status 200 with the not-found payload.
                if (result == null)
                    return Ok(ApiResponse.NotFound());

                return Ok(ApiResponse.Success(result));
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred: {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (ArgumentException argEx)
            {
                _logger.LogError($"Argument Exception occurred: {argEx}");
                // The message of an ArgumentException raised by the service becomes the text of
                // the 404 payload.
                return NotFound(ApiResponse.NotFound(argEx.Message));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting Doc List Failed: {ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        /// <summary>
        /// Uploads multiple files for a transaction along with related transaction data.
        /// </summary>
        /// <param name="request">
        /// DTO containing transaction data and the files to upload.
        /// </param>
        /// <returns>
        /// Returns an <see cref="IActionResult"/> containing an <see cref="ApiResponse"/> object,
        /// or a validation problem response if model state is invalid.
        ///
        /// Response Scenarios:
        /// - 201 Created: File(s) uploaded successfully.
        /// - 400 Bad Request (0): Validation of the upload failed.
        /// - 400 Bad Request (-1): Database error occurred.
        /// - 400 Bad Request (-6): Upload transaction failed.
        /// - 400 Bad Request (-4): SQL exception occurred.
        /// - 500 Internal Server Error (-6): Unexpected error during file upload or processing.
        /// </returns>
        [Authorize]
        [HttpPost("UploadTransactionAttachments")]
        public async Task<IActionResult> UploadTransactionAttachments([FromForm] TransactionAttachmentRequest request)
        {
            // The request is bound from a multipart form ([FromForm]), so field values and
            // uploaded files arrive together in one object.
            try
            {
                // Binding and validation errors on the form fields stop the request here. Nothing
                // is sent to the service until ModelState is valid, and the response shape comes
                // from the base class's HandleModelValidation.
                if (!ModelState.IsValid)
                {
                    return HandleModelValidation();
                }

                // This service response uses Message and Result rather than the OutputId and
                // OutputMessage pair used by the other write actions, and Result is forwarded in
                // every branch.
                var response = await _transactionService.UploadTransactionAttachments(request);

                // Only DatabaseError, TransactionFailed and Validation become failures here. Every
                // other ErrorType value takes the default 201 branch.
                switch (response.ErrorType)
                {
                    case Ixtenex.Service.Common.Enums.ErrorType.DatabaseError:
                        {
                            _logger.LogError("Database error occurred: " + response.Message);
                            // The failure code is the literal -1, and response.Result is attached.
                            // The client receives whatever result data the service returned, even
                            // on a database error.
                            return BadRequest(ApiResponse.Failure(-1, Utils.ExtractMessage(response.Message), response.Result));
                        }
                    case Ixtenex.Service.Common.Enums.ErrorType.TransactionFailed:
                        // Here TransactionFailed becomes a 400. The upsert, authorize, negotiate,
                        // winning-quotation, purchase-order, invoice and invoice-request actions
                        // below instead answer 201 for the same ErrorType.
                        return BadRequest(ApiResponse.Failure(ResponseCodes.ExceptionCode, response.Message, response.Result));
                    case Ixtenex.Service.Common.Enums.ErrorType.Validation:
                        // Validation failures use the literal code 0, matching the "400 Bad
                        // Request (0)" case in the summary.
                        return BadRequest(ApiResponse.Failure(0, response.Message, response.Result));
                    default:
                        var apiResponse = ApiResponse.Created(response.Message, response.Result);
                        // CreatedAtAction is given only an action name and a value. The Location
                        // header is built from this action's own route, with no route values.
                        return CreatedAtAction(nameof(UploadTransactionAttachments), apiResponse);
                }
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"An error occurred while processing the Transaction Attachment Upload request {ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        /// <summary>
        /// API endpoint to delete a transaction attachment file.
        /// </summary>
        /// <param name="deleteRequest">Contains the transaction ID, doc type and attachment serial number.</param>
        /// <returns>Success or failure message based on procedure output.</returns>
        [Authorize]
        [HttpDelete("DeleteTransactionAttachments")]
        public async Task<IActionResult> DeleteTransactionAttachments(DeleteTransactionAttachments deleteRequest)
        {
            try
            {
                // TransId and SlNo must be positive. DocType is only cast to int and tested for
                // being negative, so 0 or any undefined positive number passes. DeleteTransaction,
                // by contrast, applies Enum.IsDefined.
                if (deleteRequest.TransId <= 0 || (int)deleteRequest.DocType < 0 || deleteRequest.SlNo <= 0)
                {
                    // Messages follow the order of the test: TransId, then DocType, then SlNo. For
                    // example, TransId=0 with SlNo=0 reports only the TransId message.
                    string validationError = deleteRequest.TransId <= 0 ? "Please provide a valid TransId." :
                                             (int)deleteRequest.DocType < 0 ? "Please provide a valid DocType." :
                                             "Please provide a valid SlNo.";
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, validationError));
                }

                // The service gets the whole request, carrying the transaction id, document type
                // and attachment serial number checked above.
                var response = await _transactionService.DeleteTransactionAttachments(deleteRequest);

                // Only Validation and DatabaseError are mapped here. Conflict, TransactionFailed
                // and any other value reach the default branch and return 200.
                switch (response.ErrorType)
                {
                    case Ixtenex.Service.Common.Enums.ErrorType.Validation:
                        return BadRequest(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case Ixtenex.Service.Common.Enums.ErrorType.DatabaseError:
                        {
                            _logger.LogError("Database error occurred: " + response.OutputMessage);
                            return BadRequest(ApiResponse.Failure(response.OutputId, Utils.ExtractMessage(response.OutputMessage)));
                        }
                    default:
                        // Success answers 200 through ApiResponse.Delete with the service's
                        // OutputId and OutputMessage, as the transaction delete does.
                        return Ok(ApiResponse.Delete(response.OutputId, response.OutputMessage));
                }
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Deleting Transaction Attachments Failed {ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        /// <summary>
        /// Inserts or updates a purchase request. Validation happens entirely in model binding
        /// through ModelState, after which one service call is made and its ErrorType is mapped:
        /// Conflict to 409, DatabaseError and Validation to 400, and TransactionFailed and success
        /// both to 201. A TransactionFailed body carries ExceptionCode with the message and
        /// OutputId. SqlException gives 400 and any other exception gives 500.
        /// </summary>
        [HttpPost("UpsertPurchaseRequest")]
        [Authorize]
        public async Task<IActionResult> UpsertPurchaseRequest(PurchaseRequest request)
        {
            try
            {
                // No field checks are written in this action. Whatever attribute or registered
                // validator rules apply to PurchaseRequest must have passed during binding for the
                // call to reach the service.
                if (!ModelState.IsValid)
                {
                    return HandleModelValidation();
                }

                // The service's OutputId and OutputMessage drive both the status and the body of
                // every branch below.
                var response = await _transactionService.UpsertPurchaseRequest(request);

                switch (response.ErrorType)
                {
                    case Ixtenex.Service.Common.Enums.ErrorType.Conflict:
                        // A conflict reported by the service becomes a 409, with OutputId placed
                        // as the failure code of the body.
                        return Conflict(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case Ixtenex.Service.Common.Enums.ErrorType.DatabaseError:
                        {
                            _logger.LogError("Database error occurred: " + response.OutputMessage);
                            // The raw OutputMessage is logged first, then Utils.ExtractMessage is
                            // applied to the text returned to the client.
                            return BadRequest(ApiResponse.Failure(response.OutputId, Utils.ExtractMessage(response.OutputMessage)));
                        }
                    case Ixtenex.Service.Common.Enums.ErrorType.Validation:
                        return BadRequest(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case Ixtenex.Service.Common.Enums.ErrorType.TransactionFailed:
                        {
                            var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, response.OutputMessage, response.OutputId);
                            // The body is a failure built with ExceptionCode, but CreatedAtAction
                            // makes the HTTP status 201. A client must read the body's code to
                            // notice that the transaction failed.
                            return CreatedAtAction(nameof(UpsertPurchaseRequest), errorResponse);
                        }
                    default:
                        // On success, OutputId from the service becomes the data of the Created
                        // response, and OutputMessage becomes its message.
                        var successResponse = ApiResponse.Created(response.OutputMessage, response.OutputId);
                        return CreatedAtAction(nameof(UpsertPurchaseRequest), successResponse);
                }
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                // This catch handles only SqlException. Failures the service reports through
                // ErrorType arrive as a normal response and are handled by the switch above.
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Purchase Request Upsertion failed.{ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        /// <summary>
        /// APi End Point to Upsert A Quotation.
        /// </summary>
        /// <param name="request">The quotation to insert or update.</param>
        [HttpPost("UpsertQuotation")]
        [Authorize]
        public async Task<IActionResult> UpsertQuotation(QuotationRequest request)
        {
            // The shape matches the purchase request upsert: ModelState validation, one service
            // call, then ErrorType mapping.
            try
            {
                // Quotation field rules are enforced only during binding. An invalid
                // QuotationRequest stops here through HandleModelValidation.
                if (!ModelState.IsValid)
                {
                    return HandleModelValidation();
                }

                var response = await _transactionService.UpsertQuotation(request);
                // Conflict gives 409, DatabaseError and Validation give 400, TransactionFailed
                // gives 201 with a failure body, and every other value gives 201 with a Created
                // body.
                switch (response.ErrorType)
                {
                    case Ixtenex.Service.Common.Enums.ErrorType.Conflict:
                        return Conflict(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case Ixtenex.Service.Common.Enums.ErrorType.DatabaseError:
                        {
                            _logger.LogError("Database error occurred: " + response.OutputMessage);
                            // Utils.ExtractMessage is applied to the client text, while the log
                            // line above keeps the full OutputMessage.
                            return BadRequest(ApiResponse.Failure(response.OutputId, Utils.ExtractMessage(response.OutputMessage)));
                        }
                    case Ixtenex.Service.Common.Enums.ErrorType.Validation:
                        return BadRequest(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case Ixtenex.Service.Common.Enums.ErrorType.TransactionFailed:
                        {
                            var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, response.OutputMessage, response.OutputId);
                            // The TransactionFailed branch returns HTTP 201 with a failure body
                            // (ExceptionCode plus OutputId), so the status alone does not reveal
                            // the failure.
                            return CreatedAtAction(nameof(UpsertQuotation), errorResponse);
                        }
                    default:
                        var successResponse = ApiResponse.Created(response.OutputMessage, response.OutputId);
                        // On success the body holds OutputId as data and OutputMessage as text.
                        return CreatedAtAction(nameof(UpsertQuotation), successResponse);
                }
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Quotation Upsertion failed.{ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        /// <summary>
        /// Approves or rejects a quotation.
        /// </summary>
        /// <param name="request">
        /// The request object containing approval/rejection details including:
        /// - Quotation Id
        /// - Action type (approve or reject)
        /// - Remarks (required for rejection)
        /// </param>
        /// <returns>
        /// An <see cref="IActionResult"/> wrapped in an <see cref="ApiResponse"/> with a dynamic success or failure message.
        /// Returns appropriate HTTP status codes for validation errors, SQL errors, business logic conflicts and unhandled exceptions.
        /// </returns>
        [HttpPost("RejectQuotation")]
        [Authorize]
        public async Task<IActionResult> AuthorizeQuotation(QuotationAuthorizeRequest request)
        {
            // The route is "RejectQuotation" while the method is AuthorizeQuotation, and the
            // CreatedAtAction calls below refer to the method name.
            try
            {
                // ActionType false is the case that requires Remarks, as the rejection message
                // shows. For example, ActionType=false with Remarks "" gives 400. ActionType=true
                // passes with no Remarks, and Id must be positive either way.
                if (request.Id <= 0 || (!request.ActionType && string.IsNullOrEmpty(request.Remarks)))
                {
                    // Id is reported first, so Id=0 with ActionType=false and no Remarks yields
                    // only "Please provide a valid Id."
                    string validationError = request.Id <= 0 ? "Please provide a valid Id." :
                                              "Please provide Remarks for Rejection.";
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, validationError));
                }

                // The service receives the whole request, including ActionType and Remarks.
                // Whether to approve or reject is decided there.
                var response = await _transactionService.AuthorizeQuotation(request);
                switch (response.ErrorType)
                {
                    case Ixtenex.Service.Common.Enums.ErrorType.Conflict:
                        return Conflict(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case Ixtenex.Service.Common.Enums.ErrorType.DatabaseError:
                        {
                            _logger.LogError("Database error occurred: " + response.OutputMessage);
                            return BadRequest(ApiResponse.Failure(response.OutputId, Utils.ExtractMessage(response.OutputMessage)));
                        }
                    case Ixtenex.Service.Common.Enums.ErrorType.Validation:
                        return BadRequest(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case Ixtenex.Service.Common.Enums.ErrorType.TransactionFailed:
                        {
                            var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, response.OutputMessage, response.OutputId);
                            // CreatedAtAction takes the method name, and link generation then uses
                            // the attribute route "RejectQuotation" to build the Location. A
                            // TransactionFailed result still returns 201 with a failure body.
                            return CreatedAtAction(nameof(AuthorizeQuotation), errorResponse);
                        }
                    default:
                        var successResponse = ApiResponse.Created(response.OutputMessage, response.OutputId);
                        // Both the approve and the reject outcome answer 201 with OutputId and
                        // OutputMessage from the service.
                        return CreatedAtAction(nameof(AuthorizeQuotation), successResponse);
                }
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Reject Quotation failed.{ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        /// <summary>
        /// Endpoint to record negotiation comments for a quotation based on Id.
        /// </summary>
        /// <param name="request">The negotiation request payload.</param>
        /// <returns>
        /// 201 Created with success message if inserted.
        /// 400 Bad Request if validation fails, no record found or a SQL error occurs.
        /// 500 Internal Server Error for unexpected exceptions.
        /// </returns>
        [HttpPost("NegotiateQuotation")]
        [Authorize]
        public async Task<IActionResult> NegotiateQuotation(QuotationNegotiationRequest request)
        {
            // This action records negotiation comments. It follows the same check, call and
            // ErrorType mapping as the other quotation actions.
            try
            {
                // Id must be positive and Comments must be non-empty. Since string.IsNullOrEmpty
                // is used, a comment of only spaces, such as "  ", passes.
                if (request.Id <= 0 || string.IsNullOrEmpty(request.Comments))
                {
                    // Id is reported first, so Id=0 with empty Comments returns only the Id
                    // message.
                    string validationError = request.Id <= 0 ? "Please provide a valid Id." :
                                             "Please provide Remarks.";
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, validationError));
                }

                // The request is passed whole, and the service decides whether the quotation
                // exists and can be negotiated.
                var response = await _transactionService.NegotiateQuotation(request);
                switch (response.ErrorType)
                {
                    case Ixtenex.Service.Common.Enums.ErrorType.Conflict:
                        return Conflict(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case Ixtenex.Service.Common.Enums.ErrorType.DatabaseError:
                        {
                            _logger.LogError("Database error occurred: " + response.OutputMessage);
                            return BadRequest(ApiResponse.Failure(response.OutputId, Utils.ExtractMessage(response.OutputMessage)));
                        }
                    case Ixtenex.Service.Common.Enums.ErrorType.Validation:
                        return BadRequest(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case Ixtenex.Service.Common.Enums.ErrorType.TransactionFailed:
                        {
                            var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, response.OutputMessage, response.OutputId);
                            // A TransactionFailed result is returned as 201 whose body is a
                            // failure with ExceptionCode and OutputId.
                            return CreatedAtAction(nameof(NegotiateQuotation), errorResponse);
                        }
                    default:
                        var successResponse = ApiResponse.Created(response.OutputMessage, response.OutputId);
                        // On success the body holds OutputId and OutputMessage in a 201.
                        return CreatedAtAction(nameof(NegotiateQuotation), successResponse);
                }
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Quotation Negotiation failed.{ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        /// <summary>
        /// Retrieves the quotation analysis based on the provided PR Header ID.
        /// </summary>
        /// <param name="headerId_PR">The PR Header ID.</param>
        /// <param name="be">The BEID.</param>
        /// <returns>
        /// A response object containing the quotation analysis details if found;
        /// otherwise, an appropriate error response.
        /// </returns>
        [HttpGet("GetQuotationAnalysis")]
        [Authorize]
        public async Task<IActionResult> GetQuotationAnalysis(
            [Required]
            int headerId_PR,
            int be)
        {
            // Only the PR header id is validated, and be is forwarded unchecked. An omitted be
            // binds to 0, the default for a simple int query parameter.
            try
            {
                // headerId_PR must be positive. The [Required] attribute alone does not stop a 0
                // from reaching the service, so this explicit test catches both an omitted value
                // and an explicit 0.
                if (headerId_PR <= 0)
                {
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Please provide valid PR headerId."));
                }
                var result = await _transactionService.GetQuotationAnalysis(headerId_PR, be);

                // A null result gives status 200 with the not-found payload.
                if (result == null)
                    return Ok(ApiResponse.NotFound());

                // Unlike the other read actions, the result is wrapped through
                // ApiResponse.UnSerializedSuccessResponse instead of ApiResponse.Success.
                return Ok(ApiResponse.UnSerializedSuccessResponse(result));
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting Quotation Analysis failed {ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        /// <summary>
        /// For Update Winning Quotation
        /// </summary>
        /// <param name="be">Business Entity.</param>
        /// <param name="idCollection">The winning quotation ids with their quantities.</param>
        [Authorize]
        [HttpPost("UpdateWinningQuotation")]

        public async Task<IActionResult> UpdateWinningQuotation(int be, List<IdQuantityTableType> idCollection)
        {
            // be comes from the query as a simple value. The List of IdQuantityTableType is a
            // complex type, so under ApiController it binds from the request body.
            try
            {
                // A null or empty list returns 400 before the service is called, and be is not
                // checked at all.
                if (idCollection is null || idCollection.Count == 0)
                {
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Please provide valid Id(s) for deletion."));
                }

                // be and the full id-and-quantity list go to the service in one call, and its
                // ErrorType is mapped like the other write actions.
                var response = await _transactionService.UpdateWinningQuotation(be, idCollection);

                switch (response.ErrorType)
                {
                    case Ixtenex.Service.Common.Enums.ErrorType.Conflict:
                        return Conflict(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case Ixtenex.Service.Common.Enums.ErrorType.DatabaseError:
                        {
                            _logger.LogError("Database error occurred: " + response.OutputMessage);
                            return BadRequest(ApiResponse.Failure(response.OutputId, Utils.ExtractMessage(response.OutputMessage)));
                        }
                    case Ixtenex.Service.Common.Enums.ErrorType.Validation:
                        return BadRequest(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case Ixtenex.Service.Common.Enums.ErrorType.TransactionFailed:
                        {
                            var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, response.OutputMessage, response.OutputId);
                            // TransactionFailed returns 201 with a failure body carrying
                            // ExceptionCode and OutputId.
                            return CreatedAtAction(nameof(UpdateWinningQuotation), errorResponse);
                        }
                    default:
                        var successResponse = ApiResponse.Created(response.OutputMessage, response.OutputId);
                        // On success the body holds OutputId and OutputMessage in a 201.
                        return CreatedAtAction(nameof(UpdateWinningQuotation), successResponse);
                }
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred: {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (ArgumentException argEx)
            {
                _logger.LogError($"Argument Exception occurred: {argEx}");
                // An ArgumentException from the service becomes a 404 whose payload holds the
                // exception message, ahead of the general 500 handler.
                return NotFound(ApiResponse.NotFound(argEx.Message));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Update Winning Quotation Failed:{ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        /// <summary>
        /// Retrieves Quotation History.
        /// </summary>
        /// <param name="summaryRequest">
        /// The request containing the history filters.
        /// </param>
        /// <returns>
        /// An IActionResult containing the quotation history data either List of Result.
        /// </returns>
        [Authorize]
        [HttpGet("GetQuotationHistory")]
        public async Task<IActionResult> GetQuotationHistory([FromQuery] QuotationHistoryRequest summaryRequest)
        {
            // History filters are validated only through ModelState. Every field of
            // QuotationHistoryRequest that passes binding is forwarded as is.
            try
            {
                if (!ModelState.IsValid)
                {
                    return HandleModelValidation();
                }

                var result = await _transactionService.GetQuotationHistory(summaryRequest);

                // A null result gives status 200 with the not-found payload. A non-null result,
                // even an empty one, is wrapped as success.
                if (result == null)
                    return Ok(ApiResponse.NotFound());

                return Ok(ApiResponse.Success(result, $"Quotation History retrieved."));
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting Quotation History Failed {ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        /// <summary>
        /// Retrieves negotiation remarks based on the provided transaction ID, document type, and optional date.
        /// </summary>
        /// <param name="transid">The transaction ID.</param>
        /// <param name="bE">Business Entity.</param>
        /// <param name="date">
        /// Optional date filter. If not provided, retrieval is based only on <paramref name="transid"/> and <paramref name="docType"/>.
        /// </param>
        /// <param name="docType">The document type.</param>
        /// <returns>
        /// An <see cref="IActionResult"/> containing a list of Negotiations.
        /// </returns>
        [HttpGet("GetNegotiationRemarks")]
        [Authorize]
        public async Task<IActionResult> GetNegotiationRemarks([Required] int transid, int bE, [DataType(DataType.Date)] DateTime? date, DocType docType = DocType.Quotation)
        {
            // transid is the only value checked here. bE defaults to 0 when omitted, date stays
            // null when omitted, and docType defaults to DocType.Quotation when the query does not
            // supply it.
            try
            {
                // [Required] on an int does not by itself stop a 0, so this explicit test rejects
                // both an omitted transid and any value of 0 or below.
                if (transid <= 0)
                {
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Transid is mandatory"));
                }

                // The service takes its arguments in a different order from the action, with
                // docType first. Any change to either signature must keep the positions matched.
                var result = await _transactionService.GetNegotiationRemarks(docType, transid, bE, date);

                // A null result gives status 200 with the not-found payload.
                if (result == null)
                    return Ok(ApiResponse.NotFound());

                return Ok(ApiResponse.Success(result));
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting Negotiation Remarks Failed {ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        /// <summary>
        /// Proccess purchase order
        /// </summary>
        /// <param name="request">The purchase order to process.</param>
        [Authorize]
        [HttpPost("ProccessPurchaseOrder")]
        public async Task<IActionResult> ProccessPurchaseOrder(ProccessPORequest request)
        {
            // Only Id is validated before the service processes the purchase order. The rest of
            // ProccessPORequest is forwarded unchecked.
            try
            {
                // Id must be positive. For example, Id=0 or Id=-3 returns 400 with BadRequestCode.
                if (request.Id <= 0)
                {
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Please provide a valid Id."));
                }

                var response = await _transactionService.ProccessPurchaseOrder(request);
                // The cases are distinct constants, so their order in the switch does not matter.
                // Placing TransactionFailed before Validation changes nothing.
                switch (response.ErrorType)
                {
                    case Ixtenex.Service.Common.Enums.ErrorType.Conflict:
                        return Conflict(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case Ixtenex.Service.Common.Enums.ErrorType.DatabaseError:
                        {
                            _logger.LogError("Database error occurred: " + response.OutputMessage);
                            // The log keeps the raw OutputMessage, and the client receives the
                            // text after Utils.ExtractMessage.
                            return BadRequest(ApiResponse.Failure(response.OutputId, Utils.ExtractMessage(response.OutputMessage)));
                        }
                    case Ixtenex.Service.Common.Enums.ErrorType.TransactionFailed:
                        {
                            var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, response.OutputMessage, response.OutputId);
                            // The Created result for a failed transaction names this
                            // action for its location, as the success below does.
                            return CreatedAtAction(nameof(ProccessPurchaseOrder), errorResponse);
                        }
                    case Ixtenex.Service.Common.Enums.ErrorType.Validation:
                        return BadRequest(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    default:
                        var successResponse = ApiResponse.Created(response.OutputMessage, response.OutputId);
                        // On success the body holds OutputId and OutputMessage in a 201.
                        return CreatedAtAction(nameof(ProccessPurchaseOrder), successResponse);
                }
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Proccess Purchase Order failed.{ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        /// <summary>
        /// Update Purchase Order
        /// </summary>
        /// <param name="request">The purchase order to update.</param>
        [Authorize]
        [HttpPost("UpdatePurchaseOrder")]
        [ApiExplorerSettings(IgnoreApi = false)]
        public async Task<IActionResult> UpdatePurchaseOrder(PurchaseOrderRequest request)
        {
            // IgnoreApi = false on this action keeps it in the API explorer descriptions, which is
            // also what happens when the attribute is absent.
            try
            {
                // PurchaseOrderRequest is validated only through ModelState. Invalid input is
                // answered by HandleModelValidation before any service call.
                if (!ModelState.IsValid)
                {
                    return HandleModelValidation();
                }

                var response = await _transactionService.UpdatePurchaseOrder(request);
                // Conflict gives 409, DatabaseError and Validation give 400, TransactionFailed
                // gives 201 with a failure body, and every other value gives 201 with a Created
                // body.
                switch (response.ErrorType)
                {
                    case Ixtenex.Service.Common.Enums.ErrorType.Conflict:
                        return Conflict(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case Ixtenex.Service.Common.Enums.ErrorType.DatabaseError:
                        {
                            _logger.LogError("Database error occurred: " + response.OutputMessage);
                            return BadRequest(ApiResponse.Failure(response.OutputId, Utils.ExtractMessage(response.OutputMessage)));
                        }
                    case Ixtenex.Service.Common.Enums.ErrorType.Validation:
                        return BadRequest(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case Ixtenex.Service.Common.Enums.ErrorType.TransactionFailed:
                        {
                            var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, response.OutputMessage, response.OutputId);
                            // A TransactionFailed result is returned as 201 with a failure body,
                            // so callers must check the body's code.
                            return CreatedAtAction(nameof(UpdatePurchaseOrder), errorResponse);
                        }
                    default:
                        var successResponse = ApiResponse.Created(response.OutputMessage, response.OutputId);
                        return CreatedAtAction(nameof(UpdatePurchaseOrder), successResponse);
                }
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                // The general handler logs and returns 500 with ResponseCodes.ExceptionCode.
                _logger.LogError($"Purchase Request Upsertion failed.{ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        /// <summary>
        /// Records the change in Purchase Order.
        /// </summary>
        /// <param name="request">The amendment to record.</param>
        /// <returns>
        /// Response Scenarios:
        /// 201 CREATED: Amendment recorded successfully.
        /// 400 BAD_REQUEST (-5): TransId not greater than 0
        /// 400 BAD_REQUEST: Validation or database error reported by the procedure.
        /// 409 CONFLICT: Conflict reported by the procedure.
        /// 400 BAD_REQUEST (-4): SQL exception (e.g., foreign key violation)
        /// 500 INTERNAL_SERVER_ERROR (-6): Unexpected exception
        /// </returns>
        [HttpPost("AmendmentPurchaseOrder")]
        [Authorize]
        [ApiExplorerSettings(IgnoreApi = true)]
        public async Task<IActionResult> AmendmentPurchaseOrder(POAmendmentRequest request)
        {
            // IgnoreApi = true hides this action from the API explorer descriptions, but the route
            // stays registered and callable by any authorized client.
            try
            {
                // TransId must be positive, and nothing else in the amendment is checked here. For
                // example, TransId=0 returns 400.
                if (request.TransId <= 0)
                {
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Please provide a valid TransId."));
                }

                var response = await _transactionService.AmendmentPurchaseOrder(request);
                // There is no TransactionFailed case here, so that value, like any unlisted one,
                // reaches the default branch and returns 201 with a success body.
                switch (response.ErrorType)
                {
                    case Ixtenex.Service.Common.Enums.ErrorType.Conflict:
                        return Conflict(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case Ixtenex.Service.Common.Enums.ErrorType.DatabaseError:
                        {
                            _logger.LogError("Database error occurred: " + response.OutputMessage);
                            return BadRequest(ApiResponse.Failure(response.OutputId, Utils.ExtractMessage(response.OutputMessage)));
                        }
                    case Ixtenex.Service.Common.Enums.ErrorType.Validation:
                        return BadRequest(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    default:
                        var successResponse = ApiResponse.Created(response.OutputMessage, response.OutputId);
                        // On success the body holds OutputId and OutputMessage in a 201.
                        return CreatedAtAction(nameof(AmendmentPurchaseOrder), successResponse);
                }
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Amendment Purchase order failed.{ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        /// <summary>
        /// Updates a Purchase Invoice.
        /// </summary>
        /// <param name="request">The purchase invoice to update.</param>
        [Authorize]
        [HttpPost("UpdatePurchaseInvoice")]
        public async Task<IActionResult> UpdatePurchaseInvoice(PurchaseInvoiceRequest request)
        {
            try
            {
                // PurchaseInvoiceRequest is checked only through ModelState. Invalid input is
                // answered by HandleModelValidation before the service is called.
                if (!ModelState.IsValid)
                {
                    return HandleModelValidation();
                }

                // The service response's ErrorType, OutputId and OutputMessage decide the result,
                // with the same mapping as the purchase order update.
                var response = await _transactionService.UpdatePurchaseInvoice(request);
                switch (response.ErrorType)
                {
                    case Ixtenex.Service.Common.Enums.ErrorType.Conflict:
                        return Conflict(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case Ixtenex.Service.Common.Enums.ErrorType.DatabaseError:
                        {
                            _logger.LogError("Database error occurred: " + response.OutputMessage);
                            return BadRequest(ApiResponse.Failure(response.OutputId, Utils.ExtractMessage(response.OutputMessage)));
                        }
                    case Ixtenex.Service.Common.Enums.ErrorType.Validation:
                        return BadRequest(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case Ixtenex.Service.Common.Enums.ErrorType.TransactionFailed:
                        {
                            var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, response.OutputMessage, response.OutputId);
                            // TransactionFailed returns 201 with a failure body carrying
                            // ExceptionCode and OutputId.
                            return CreatedAtAction(nameof(UpdatePurchaseInvoice), errorResponse);
                        }
                    default:
                        var successResponse = ApiResponse.Created(response.OutputMessage, response.OutputId);
                        // On success the body holds OutputId and OutputMessage in a 201.
                        return CreatedAtAction(nameof(UpdatePurchaseInvoice), successResponse);
                }
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Updating Purchase Invoice failed.{ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        /// <summary>
        /// Sends an email request to the seller to submit an invoice.
        /// </summary>
        /// <param name="request">
        /// Details of the invoice request
        /// </param>
        /// <returns>
        /// Response Scenarios:
        /// 201 CREATED: Request mail successfully.
        /// 201 CREATED (-6): Transaction Fails.
        /// 400 BAD_REQUEST (-5): No Id or no Link
        /// 400 BAD_REQUEST: Validation or database error reported by the procedure.
        /// 409 CONFLICT: Conflict reported by the procedure.
        /// 400 BAD_REQUEST (-4): SQL exception (e.g., foreign key violation)
        /// 500 INTERNAL_SERVER_ERROR (-6): Unexpected exception
        /// </returns>
        [HttpPost("InvoiceRequest")]
        [Authorize]
        public async Task<IActionResult> InvoiceRequest(InvoiceRequest request)
        {
            try
            {
                // The request needs a non-null, non-empty IdCollection and a non-empty Link. The
                // null test comes first, and || short-circuits, so Count is never read on a null
                // list.
                if (request.IdCollection is null || request.IdCollection.Count == 0 || string.IsNullOrEmpty(request.Link))
                {
                    // The Link message takes priority. For example, a missing Link with an empty
                    // IdCollection reports only "Please provide a valid Link."
                    string validationError = string.IsNullOrEmpty(request.Link) ? "Please provide a valid Link." : "Please provide valid Id(s) for Invoice Request.";
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, validationError));
                }

                // The ids and Link go to the service in a single call, and the service decides how
                // the invoice request is sent.
                var response = await _transactionService.InvoiceRequest(request);
                switch (response.ErrorType)
                {
                    case Ixtenex.Service.Common.Enums.ErrorType.Conflict:
                        return Conflict(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case Ixtenex.Service.Common.Enums.ErrorType.DatabaseError:
                        {
                            _logger.LogError("Database error occurred: " + response.OutputMessage);
                            // The raw OutputMessage is logged above, and Utils.ExtractMessage is
                            // applied to the text returned to the client.
                            return BadRequest(ApiResponse.Failure(response.OutputId, Utils.ExtractMessage(response.OutputMessage)));
                        }
                    case Ixtenex.Service.Common.Enums.ErrorType.Validation:
                        return BadRequest(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    case Ixtenex.Service.Common.Enums.ErrorType.TransactionFailed:
                        {
                            var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, response.OutputMessage, response.OutputId);
                            return CreatedAtAction(nameof(InvoiceRequest), errorResponse);
                        }
                    default:
                        var successResponse = ApiResponse.Created(response.OutputMessage, response.OutputId);
                        // On success the body holds OutputId and OutputMessage in a 201.
                        return CreatedAtAction(nameof(InvoiceRequest), successResponse);
                }
            }
            catch (SqlException sqlEx)
            {
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Request Invoice failed.{ex}");
                var errorResponse = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                // The last handler covers every non-SQL exception with a 500 carrying
                // ResponseCodes.ExceptionCode.
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }
    }
}
