/*
 * Serves authorized HTTP endpoints that look up tags, product units, stock, master details,
 * product rates, products, subcategories and address details, plus one POST that inserts or
 * updates an address. Every action passes the bound request to the injected tag service and wraps
 * the result in an ApiResponse envelope. Some actions check their input first and return HTTP 400
 * without calling the service. A null service result is sent as HTTP 200 carrying a not-found
 * body, not as an HTTP 404. Each action catches SqlException and maps it to HTTP 400 with the
 * SqlError code, and maps any other exception to HTTP 500; every caught exception is logged before
 * the response is built.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Services;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.Constants;
using Ixtenex.Service.Common.Controller;
using Ixtenex.Service.Common.Extension;
using Ixtenex.Service.Common.UtilityManager;
using System;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace Ixtenex.Quantum.Api.Controllers
{
    /// <summary>
    /// The route template resolves to the controller name without its suffix, so actions are
    /// reached as Tag/GetTagList and so on. ApiController turns on binding-source inference: simple
    /// parameters come from the query string and complex ones from the body.
    /// </summary>
    [Route("[controller]")]
    [ApiController]
    public class TagController : IxtenexApiController
    {
        /// <summary>
        /// Does every data lookup and the address upsert; the controller only checks input and maps
        /// the service's results and exceptions to responses.
        /// </summary>
        private readonly ITagService _tagService;
        /// <summary>
        /// Receives the text of every caught exception or database error; nothing is logged on
        /// success.
        /// </summary>
        private readonly ILogger<TagController> _logger;

        /// <summary>
        /// Both dependencies are supplied by dependency injection and kept for the life of the
        /// controller instance.
        /// </summary>
        public TagController(ITagService tagService, ILogger<TagController> logger)
        {
            _tagService = tagService;
            _logger = logger;
        }


        /// <summary>
        /// Only action that catches ArgumentException, which it turns into HTTP 404 with the
        /// exception message; a null result from the service still yields HTTP 200.
        /// </summary>
        [HttpGet("GetTagList")]
        [Authorize]
        public async Task<IActionResult> GetTagList([FromQuery] TagListRequest tagListRequest)
        {
            try
            {
                // If the data annotations on the bound query fail, the response comes from the
                // base controller's HandleModelValidation and the service is never called.
                if (!ModelState.IsValid)
                {
                    return HandleModelValidation();
                }
                var result = await _tagService.GetTagList(tagListRequest);

                // Null means nothing was found, but the status stays 200, so callers must read the
                // code inside the envelope rather than the HTTP status.
                if (result is null)
                    return Ok(ApiResponse.NotFound());

                return Ok(ApiResponse.Success(result));
            }
            catch (SqlException ex)
            {
                // The TagId is logged so the failure can be traced to its request; ExtractError
                // turns the exception into the message returned with the SqlError code.
                _logger.LogError($"SQL Exception occurred For Tag Id:{tagListRequest.TagId}: {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (ArgumentException ex)
            {
                // The exception message goes to the client unchanged as the not-found text.
                _logger.LogError($"Argument Exception occurred For Tag Id:{tagListRequest.TagId}: {ex}");
                return NotFound(ApiResponse.NotFound(ex.Message));
            }
            catch (Exception ex)
            {
                // Any other failure becomes HTTP 500 with the generic exception code. The
                // SqlException and ArgumentException handlers must stay above this one, because
                // catch clauses are tried in order.
                _logger.LogError($"Getting List Failed For Tag Id:{tagListRequest.TagId}: {ex}");
                ApiResponse answer = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, answer);
            }
        }

        /// <summary>
        /// Product must be positive. For example, Product=0, or a missing Product (which binds as
        /// 0), returns HTTP 400 with BadRequestCode and never reaches the service.
        /// </summary>
        [HttpGet("GetProductUnit")]
        [Authorize]
        public async Task<IActionResult> GetProductUnit([FromQuery] ProductUnitRequest request)
        {
            try
            {
                if (request.Product <= 0)
                {
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Please provide Product."));
                }
                var result = await _tagService.GetProductUnit(request);

                if (result is null)
                    return Ok(ApiResponse.NotFound());

                return Ok(ApiResponse.Success(result));
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred: {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting Product Unit Failed: {ex}");
                ApiResponse answer = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, answer);
            }
        }

        /// <summary>
        /// The request reaches the service with no check in the controller, so any rule on its
        /// values lies with the service.
        /// </summary>
        [HttpGet("GetStock")]
        [Authorize]
        public async Task<IActionResult> GetStock([FromQuery] StockRequest request)
        {
            try
            {
                var result = await _tagService.GetStock(request);

                if (result is null)
                    return Ok(ApiResponse.NotFound());

                return Ok(ApiResponse.Success(result));
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred : {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting Stock Failed : {ex}");
                ApiResponse answer = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, answer);
            }
        }

        /// <summary>
        /// TagId must be positive. TagId=0 or a missing TagId returns HTTP 400 before the service
        /// runs; otherwise the flow matches the other lookups.
        /// </summary>
        [HttpGet("GetMasterDetails")]
        [Authorize]
        public async Task<IActionResult> GetMasterDetails([FromQuery] MasterDetailsRequest request)
        {
            try
            {
                if (request.TagId <= 0)
                {
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Please provide TagId."));
                }
                
                var result = await _tagService.GetMasterDetails(request);

                if (result is null)
                    return Ok(ApiResponse.NotFound());

                return Ok(ApiResponse.Success(result));
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred : {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting Master Details Failed : {ex}");
                ApiResponse answer = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, answer);
            }
        }

        /// <summary>
        /// Same flow as GetStock: the request is passed through unchecked, null maps to a not-found
        /// body, and exceptions map to 400 or 500.
        /// </summary>
        [HttpGet("GetProductRate")]
        [Authorize]
        public async Task<IActionResult> GetProductRate([FromQuery] ProductRateRequest request)
        {
            try
            {
                var result = await _tagService.GetProductRate(request);

                if (result is null)
                    return Ok(ApiResponse.NotFound());

                return Ok(ApiResponse.Success(result));
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred : {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting Product Rate Failed : {ex}");
                ApiResponse answer = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, answer);
            }
        }

        /// <summary>
        /// The only lookup that adds a success message, "Products retrieved.", to the envelope. Its
        /// error handling matches the other actions.
        /// </summary>
        [HttpGet("GetProducts")]
        [Authorize]
        public async Task<IActionResult> GetProducts([FromQuery] ProductSummaryRequest summaryRequest)
        {
            try
            {
                var result = await _tagService.GetProducts(summaryRequest);

                if (result is null)
                    return Ok(ApiResponse.NotFound());

                return Ok(ApiResponse.Success(result, "Products retrieved."));
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting Products Failed {ex}");
                ApiResponse answer = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, answer);
            }
        }

        /// <summary>
        /// be and category are simple types, so they bind from the query string. If either is
        /// absent it becomes 0 and is passed to the service as given.
        /// </summary>
        [HttpGet("GetSubCategoryByCategory")]
        [Authorize]
        public async Task<IActionResult> GetSubCategoryByCategory(int be, int category)
        {
            try
            {
                var result = await _tagService.GetSubcategoryByCategory(be, category);

                if (result is null)
                    return Ok(ApiResponse.NotFound());

                return Ok(ApiResponse.Success(result));
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred : {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting Subcategory by Category Failed : {ex}");
                ApiResponse answer = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, answer);
            }
        }

        /// <summary>
        /// AddressRequest is a complex type, so it binds from the JSON body. The service reports
        /// its outcome through a RepositoryResponse rather than by throwing.
        /// </summary>
        [HttpPost("UpsertAddress")]
        [Authorize]
        public async Task<IActionResult> UpsertAddress(AddressRequest request)
        {
            try
            {
                if (!ModelState.IsValid)
                {
                    return HandleModelValidation();
                }
                RepositoryResponse response = await _tagService.UpsertAddress(request);
                // ErrorType selects the status: Conflict gives 409, Exception gives 400 and is
                // logged, Failure gives 400, and any other value counts as success and gives 201.
                // OutputId is the response code in the failure cases and the created or updated id
                // in the success case.
                switch (response.ErrorType)
                {
                    case Ixtenex.Service.Common.Enums.ErrorType.Conflict:
                        return Conflict(ApiResponse.Failure(response.OutputId, response.OutputMessage));

                    case Ixtenex.Service.Common.Enums.ErrorType.Exception:
                        _logger.LogError("Database error occurred: " + response.OutputMessage);
                        // Only the Exception case passes the database message through
                        // Utils.ExtractMessage; the Conflict and Failure cases return
                        // OutputMessage unchanged.
                        return BadRequest(ApiResponse.Failure(response.OutputId, Ixtenex.Service.Common.UtilityManager.Utils.ExtractMessage(response.OutputMessage)));
                    case Ixtenex.Service.Common.Enums.ErrorType.Failure:
                        return BadRequest(ApiResponse.Failure(response.OutputId, response.OutputMessage));
                    default:
                        ApiResponse answer = ApiResponse.Created(response.OutputMessage, response.OutputId);
                        // CreatedAtAction names this same action, so the Location header is built
                        // from UpsertAddress's own route.
                        return CreatedAtAction(nameof(UpsertAddress), answer);
                }
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Address Upsertion failed.{ex}");
                ApiResponse answer = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, answer);
            }
        }

        /// <summary>
        /// Both Customer and Id must be positive, and Customer is checked first. For example,
        /// Customer=0 with Id=0 returns only the Customer message, while Customer=5 with Id=0
        /// returns the Id message.
        /// </summary>
        [HttpGet("GetAddressDetails")]
        [Authorize]
        public async Task<IActionResult> GetAddressDetails([FromQuery]AddressDetailsRequest request)
        {
            try
            {
                if (request.Customer <= 0)
                {
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Please provide valid Customer."));
                }
                if (request.Id <= 0)
                {
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Please provide valid Id."));
                }

                var result = await _tagService.GetAddressDetails(request);

                if (result is null)
                    return Ok(ApiResponse.NotFound());

                return Ok(ApiResponse.Success(result));
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred : {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting Address Details Failed : {ex}");
                ApiResponse answer = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, answer);
            }
        }

    }
}
