using Microsoft.AspNetCore.Mvc;
using Ixtenex.Quantum.Api.Services;
using System.Data.SqlClient;
using Ixtenex.Quantum.Api.Enums;
using Ixtenex.Service.Common.Models;
using Ixtenex.Quantum.Api.Utility;
using System.ComponentModel.DataAnnotations;
using Ixtenex.Service.Common.Controller;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.Extension;
using Ixtenex.Service.Common.Enums;
using Ixtenex.Service.Common.UtilityManager;
using Microsoft.AspNetCore.Authorization;


namespace Ixtenex.Quantum.Api.Controllers
{
    /// <summary>
    /// Controller for handling excel Document-related operations.
    /// </summary>

    [Route("[controller]")]
    [ApiController]
    public class DocumentController : IxtenexApiController
    {
        private readonly IDocumentService _documentService;
        private readonly ILogger<DocumentController> _logger;
        public DocumentController(IDocumentService documentService, ILogger<DocumentController> logger)
        {
            _documentService = documentService;
            _logger = logger;
        }

        /// <summary>
        /// Generates an Excel document for the specified header ID.
        /// </summary>
        /// <param name="headerId">The ID of the header to filter Documents.</param>
        /// <param name="docType">The type of the document to be generated.</param>
        /// <returns>
        /// ActionResult containing the generated document if successful, otherwise Error status codes.
        /// </returns>
        [Authorize]
        [HttpGet("GenerateExcel")]
        public async Task<IActionResult> GenerateExcel([Required] int headerId, [Required] DocType docType, int be)
        {
            try
            {
                // Validate the header ID and Doc type

                if (headerId <= 0 || ModelState[nameof(docType)]?.Errors.Count > 0 || !Enum.IsDefined(typeof(DocType), docType))
                {
                    // Both checks share one branch, so when headerId and docType are both bad,
                    // only the headerId message is returned.
                    string errorMessage = headerId <= 0 ? "Please provide headerId." : "Please provide valid DocType.";
                    return BadRequest(ApiResponse.Failure((int)ErrorTypes.BaseError, errorMessage));
                }
                // Call the service method to get the Document
                string? result = await _documentService.GenerateExcel(headerId, be, docType);

                // Check if the Document was found 

                return result is null ? Ok(ApiResponse.NotFound()) : Ok(ApiResponse.Success(result, $"{docType} generated successfully."));
            }
            catch (SqlException sqlEx)
            {
                // Log SQL exceptions
                _logger.LogError($"SQL Exception occurred {sqlEx}");

                // Return appropriate error response
                return BadRequest(ApiResponse.Failure((int)ErrorTypes.DatabaseError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                // Log other unexpected exceptions
                _logger.LogError($"Generating {docType} Failed {ex}");
                // Unexpected failures return 500 with the extracted exception text in the same
                // response shape as other errors.
                var errorResponse = ApiResponse.Failure((int)ErrorTypes.GeneralError, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        /// <summary>
        /// Imports data from an Excel file.
        /// </summary>
        /// <param name="excelFile">The Excel file to be imported.</param>
        /// <param name="docType">The type of the document to be generated.</param>
        /// <returns>
        /// ActionResult indicating the result of the import operation.
        /// Returns a Created result if all data is imported successfully.
        /// Otherwise, returns appropriate error response.
        /// </returns>
        [Authorize]
        [HttpPost("ImportExcel")]
        public async Task<IActionResult> ImportExcel([FromForm] FileUploadInfo excelFile, [Required] DocType docType)
        {
            try
            {
                // Validate the uploaded file

                if (excelFile.FileContent == null || excelFile.FileContent.Length == 0 || !excelFile.FileContent.FileName.EndsWith(".xlsx"))
                {
                    return BadRequest(ApiResponse.Failure((int)ErrorTypes.BaseError, "Please provide valid ExcelFile."));
                }

                // Validate the DocType

                if (ModelState[nameof(docType)]?.Errors.Count > 0 || !Enum.IsDefined(typeof(DocType), docType))
                {
                    return BadRequest(ApiResponse.Failure((int)ErrorTypes.BaseError, "Please provide valid DocType."));
                }

                // Call the service method to import the Excel file

                RepositoryResponse result = await _documentService.ImportExcel(excelFile, docType);

                // Return appropriate response

                switch (result.ErrorType)
                {
                    // A stored-procedure rejection maps to 409 Conflict, and the procedure's own
                    // output id becomes the error code.
                    case ErrorType.ProcedureError:
                        return Conflict(ApiResponse.Failure(result.OutputId, result.OutputMessage));

                    case ErrorType.DatabaseError:
                        _logger.LogError("Database error occurred: {Message}", result.OutputMessage);
                        // Database errors from the service come back as a result rather than an
                        // exception, so they are logged here; the message is shortened by
                        // Utils.ExtractMessage before it reaches the client.
                        return BadRequest(ApiResponse.Failure(result.OutputId, Utils.ExtractMessage(result.OutputMessage)));

                    case ErrorType.InputDataValidationError:

                        // Validation failures carry error code 0 rather than a value from
                        // ErrorTypes.
                        return BadRequest(ApiResponse.Failure(0, result.OutputMessage));

                    // Any other ErrorType, including an unset one, is treated as success, so a new
                    // error kind added to the service must get its own case here or it will be
                    // reported as created.
                    default:

                        var response = ApiResponse.Created(result.OutputMessage, result.Data);

                        // The location points back at this same POST action, since the import
                        // creates no resource with its own route.
                        return CreatedAtAction(nameof(ImportExcel), response);
                }
            }
            catch (SqlException sqlEx)
            {
                // Log SQL exceptions
                _logger.LogError($"SQL Exception occurred {sqlEx}");
                // Return appropriate error response
                return BadRequest(ApiResponse.Failure((int)ErrorTypes.DatabaseError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                // docType is not included in this log line, unlike in the other handlers.
                _logger.LogError($"An error occurred while processing the Excel upload request {ex}");
                var errorResponse = ApiResponse.Failure((int)ErrorTypes.GeneralError, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }


        /// <summary>
        /// Extracts data from an Excel file.
        /// </summary>
        /// <param name="excelFile">The Excel file to be imported.</param>
        /// <param name="docType">The type of the document to be generated.</param>
        /// <param name="rfqNo">The Rfq Number of the Excel file.</param>
        /// <returns>
        /// ActionResult indicating the result of the extract operation.
        /// Returns an Ok result if all data is Extracted successfully.
        /// Otherwise, returns appropriate error response.
        /// </returns>
        // Define the endpoint using the HTTPPost attribute
        [Authorize]
        [HttpPost("ExtractExcel")]
        [ApiExplorerSettings(IgnoreApi = false)]

        public async Task<IActionResult> ExtractExcel([FromForm] FileUploadInfo excelFile, [Required] DocType docType, [Required] string rfqNo)
        {
            try
            {
                // Validate the excelFile input
                if (excelFile.FileContent == null || excelFile.FileContent.Length == 0 || !excelFile.FileContent.FileName.EndsWith(".xlsx"))
                {
                    return BadRequest(ApiResponse.Failure((int)ErrorTypes.BaseError, "Please provide valid ExcelFile."));
                }

                // Validate the DocType
                if (ModelState[nameof(docType)]?.Errors.Count > 0 || !Enum.IsDefined(typeof(DocType), docType))
                {
                    return BadRequest(ApiResponse.Failure((int)ErrorTypes.BaseError, "Please provide valid DocType."));
                }

                // Validate the rfqNo
                if (string.IsNullOrEmpty(rfqNo))
                {
                    return BadRequest(ApiResponse.Failure((int)ErrorTypes.BaseError, "Please provide RFQNo."));
                }

                // Call the service method to extract the Excel file
                var result = await _documentService.ExtractExcel(excelFile, docType, rfqNo);

                // Return appropriate response
                return result == null ? Ok(ApiResponse.NotFound()) : Ok(ApiResponse.Success(result));
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred For :{docType}: {ex}");
                return BadRequest(ApiResponse.Failure((int)ErrorTypes.DatabaseError, ex.ExtractError()));
            }
            catch (ArgumentException ex)
            {
                _logger.LogError($"Argument Exception occurred For:{docType}: {ex}");
                return NotFound(ApiResponse.NotFound(ex.Message));
            }

            catch (Exception ex)
            {
                _logger.LogError($"Getting Excel body details Failed For:{docType}: {ex}");
                var errorResponse = ApiResponse.Failure((int)ErrorTypes.GeneralError, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }
        /// <summary>
        /// Retrieves a pdf file based on the specified header ID.
        /// </summary>
        /// <param name="id">The ID of the header to filter documents.</param>
        /// <param name="docType">The type of the document to be generated.</param>
        /// <returns>
        /// ActionResult containing the generated pdf file if successful, otherwise Error status codes.
        /// </returns>
        [Authorize]
        [HttpGet("GeneratePdf")]
        public async Task<IActionResult> GeneratePdf([Required] int id, [Required] DocType docType, int be)
        {
            try
            {
                // Validate the header ID and Doc type

                if (id <= 0 || ModelState[nameof(docType)]?.Errors.Count > 0 || !Enum.IsDefined(typeof(DocType), docType))
                {
                    // As in GenerateExcel, an invalid id takes priority over an invalid docType in
                    // the message.
                    string errorMessage = id <= 0 ? "Please provide Id." : "Please provide valid DocType.";
                    return BadRequest(ApiResponse.Failure((int)ErrorTypes.BaseError, errorMessage));
                }
                // Call the service method to get the Document
                string? result = await _documentService.GeneratePdf(id, be, docType);

                // Check if the Document was found 

                return result is null ? Ok(ApiResponse.NotFound()) : Ok(ApiResponse.Success(result, $"{docType} pdf generated successfully."));
            }
            catch (SqlException sqlEx)
            {
                // Log SQL exceptions
                _logger.LogError($"SQL Exception occurred {sqlEx}");

                // Return appropriate error response
                return BadRequest(ApiResponse.Failure((int)ErrorTypes.DatabaseError, sqlEx.ExtractError()));
            }
            catch (Exception ex)
            {
                // Log other unexpected exceptions
                _logger.LogError($"Generating {docType} PDF Failed {ex}");
                var errorResponse = ApiResponse.Failure((int)ErrorTypes.GeneralError, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }
    }
}
