/*
 * Exposes read-only report queries as authorized HTTP GET endpoints, each binding its filter model
 * from the query string and handing it to the injected report service. Every action follows the
 * same sequence: check the model state, await the service, then wrap the result in an ApiResponse
 * envelope. A null result is still returned with HTTP 200, carrying a not-found payload rather
 * than an error status. Database failures become HTTP 400 with a SQL error code, and any other
 * exception becomes HTTP 500; both are logged first. The controller holds no state of its own
 * beyond the injected service and logger.
 */
using System;
using System.Threading.Tasks;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.Constants;
using Ixtenex.Service.Common.Controller;
using Ixtenex.Service.Common.Extension;
using System.Data.SqlClient;
using Microsoft.AspNetCore.Authorization;


namespace Ixtenex.Quantum.Api.Controllers;

/// <summary>
/// The "[controller]" token resolves to "Report", so each action is reached as Report/&lt;action
/// template&gt;, for example GET Report/GetRFQReport?&lt;filter fields&gt;.
/// </summary>
[Route("[controller]")]
[ApiController]
public class ReportController : IxtenexApiController
{
    /// <summary>
    /// Every action delegates its data retrieval to this service and only shapes the outcome into a
    /// response.
    /// </summary>
    private readonly IReportService _reportService;
    /// <summary>
    /// Used only inside the catch blocks, so successful and not-found calls produce no log output
    /// here.
    /// </summary>
    private readonly ILogger<ReportController> _logger;

    /// <summary>
    /// Both dependencies come from the dependency injection container; the controller never creates
    /// or disposes them.
    /// </summary>
    public ReportController(IReportService reportService, ILogger<ReportController> logger)
    {
        _reportService = reportService;
        _logger = logger;
    }

    /// <summary>
    /// Each action in this class requires an authenticated caller through its own [Authorize]
    /// attribute, because the class itself carries none.
    /// </summary>
    [Authorize]
    [HttpGet("GetPurchaseRequestReport")]
    public async Task<IActionResult> GetPurchaseRequestReport([FromQuery] PurchaseRequestReport report)
    {
        try
        {
            // With [ApiController], invalid models are normally rejected with 400 before the
            // action runs, so this branch only takes effect when that automatic filter is turned
            // off; the inherited HandleModelValidation then builds the response.
            if (!ModelState.IsValid)
            {
                return HandleModelValidation();
            }

            var res = await _reportService.GetPurchaseRequestReport(report);

            // A null result means nothing matched the filters; the caller still gets HTTP 200 and
            // must read the envelope to see that no data was found.
            if (res == null)
            {
                return Ok(ApiResponse.NotFound());
            }
            else
            {
                return Ok(ApiResponse.Success(res, $"Purchase Request Report retrieved."));
            }
        }
        catch (SqlException ex)
        {
            // SqlException has to be caught before the general Exception clause, because C#
            // rejects a catch that follows one which already covers its type.
            _logger.LogError($"SQL Exception occurred {ex}");
            // Database errors are reported as 400 with ResponseCodes.SqlError, and the message
            // comes from the ExtractError extension rather than the raw exception text.
            return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Purchase Request Report Failed {ex}");
            // Any non-SQL failure, including one thrown by the service before it reaches the
            // database, lands here with ResponseCodes.ExceptionCode.
            var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
            // Unlike the SQL branch, this path returns an explicit 500 status together with the
            // failure envelope.
            return StatusCode(StatusCodes.Status500InternalServerError, response);
        }
    }

    /// <summary>
    /// Same flow as the purchase request report, bound to the RFQReport filter model.
    /// </summary>
    [Authorize]
    [HttpGet("GetRFQReport")]
    public async Task<IActionResult> GetRFQReport([FromQuery] RFQReport report)
    {
        try
        {
            if (!ModelState.IsValid)
            {
                return HandleModelValidation();
            }

            var res = await _reportService.GetRFQReport(report);

            // The same null convention applies: a 200 response with a not-found body.
            if (res == null)
            {
                return Ok(ApiResponse.NotFound());
            }
            else
            {
                return Ok(ApiResponse.Success(res, $"RFQ Report retrieved."));
            }
        }
        catch (SqlException ex)
        {
            _logger.LogError($"SQL Exception occurred {ex}");
            return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting RFQ Report Failed {ex}");
            var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
            return StatusCode(StatusCodes.Status500InternalServerError, response);
        }
    }

    /// <summary>
    /// Quotation report endpoint; its validation, null handling and error mapping match the actions
    /// above.
    /// </summary>
    [Authorize]
    [HttpGet("GetQuotationReport")]
    public async Task<IActionResult> GetQuotationReport([FromQuery] QuotationReport report)
    {
        try
        {
            if (!ModelState.IsValid)
            {
                return HandleModelValidation();
            }

            var res = await _reportService.GetQuotationReport(report);

            if (res == null)
            {
                return Ok(ApiResponse.NotFound());
            }
            else
            {
                return Ok(ApiResponse.Success(res, $"Quotation Report retrieved."));
            }
        }
        catch (SqlException ex)
        {
            _logger.LogError($"SQL Exception occurred {ex}");
            return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Quotation Report Failed {ex}");
            var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
            return StatusCode(StatusCodes.Status500InternalServerError, response);
        }
    }

    /// <summary>
    /// Purchase order report endpoint, bound to PurchaseOrderReport and routed to the matching
    /// service method.
    /// </summary>
    [Authorize]
    [HttpGet("GetPurchaseOrderReport")]
    public async Task<IActionResult> GetPurchaseOrderReport([FromQuery] PurchaseOrderReport report)
    {
        try
        {
            if (!ModelState.IsValid)
            {
                return HandleModelValidation();
            }

            var res = await _reportService.GetPurchaseOrderReport(report);

            if (res == null)
            {
                return Ok(ApiResponse.NotFound());
            }
            else
            {
                return Ok(ApiResponse.Success(res, $"Purchase Order Report retrieved."));
            }
        }
        catch (SqlException ex)
        {
            _logger.LogError($"SQL Exception occurred {ex}");
            return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Purchase Order Report Failed {ex}");
            var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
            return StatusCode(StatusCodes.Status500InternalServerError, response);
        }
    }

    /// <summary>
    /// Vendor statement report endpoint; only the filter type, the service call and the messages
    /// differ from the other actions.
    /// </summary>
    [Authorize]
    [HttpGet("GetVendorStatementReport")]
    public async Task<IActionResult> GetVendorStatementReport([FromQuery] VendorStatementReport report)
    {
        try
        {
            if (!ModelState.IsValid)
            {
                return HandleModelValidation();
            }

            var res = await _reportService.GetVendorStatementReport(report);

            if (res == null)
            {
                return Ok(ApiResponse.NotFound());
            }
            else
            {
                return Ok(ApiResponse.Success(res, $"Vendor Statement Report retrieved."));
            }
        }
        catch (SqlException ex)
        {
            _logger.LogError($"SQL Exception occurred {ex}");
            return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Vendor Statement Report Failed {ex}");
            var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
            return StatusCode(StatusCodes.Status500InternalServerError, response);
        }
    }

    /// <summary>
    /// Log report endpoint, bound to the LogReport filter model.
    /// </summary>
    [Authorize]
    [HttpGet("GetLogReport")]
    public async Task<IActionResult> GetLogReport([FromQuery] LogReport report)
    {
        try
        {
            if (!ModelState.IsValid)
            {
                return HandleModelValidation();
            }

            var res = await _reportService.GetLogReport(report);

            if (res == null)
            {
                return Ok(ApiResponse.NotFound());
            }
            else
            {
                return Ok(ApiResponse.Success(res, $"Log Report retrieved."));
            }
        }
        catch (SqlException ex)
        {
            _logger.LogError($"SQL Exception occurred {ex}");
            return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Log Report Failed {ex}");
            var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
            return StatusCode(StatusCodes.Status500InternalServerError, response);
        }
    }

    /// <summary>
    /// Binds the same PurchaseRequestReport query model as GetPurchaseRequestReport but calls a
    /// separate service method, so one set of query parameters can feed both reports.
    /// </summary>
    [Authorize]
    [HttpGet("GetPurchaseRequestPostingReport")]
    public async Task<IActionResult> GetPurchaseRequestPostingReport([FromQuery] PurchaseRequestReport report)
    {
        try
        {
            if (!ModelState.IsValid)
            {
                return HandleModelValidation();
            }

            // Validation and error handling are identical to the other actions; only the service
            // call differs.
            var res = await _reportService.GetPurchaseRequestPostingReport(report);

            if (res == null)
            {
                return Ok(ApiResponse.NotFound());
            }
            else
            {
                return Ok(ApiResponse.Success(res, $"Purchase Request Posting Report retrieved."));
            }
        }
        catch (SqlException ex)
        {
            _logger.LogError($"SQL Exception occurred {ex}");
            return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Purchase Request Posting Report Failed {ex}");
            var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
            return StatusCode(StatusCodes.Status500InternalServerError, response);
        }
    }

    /// <summary>
    /// The only action whose messages depend on the request: the bound DocType is written into both
    /// the success text and the failure log.
    /// </summary>
    [Authorize]
    [HttpGet("GetUnpostedReport")]
    public async Task<IActionResult> GetUnpostedReport([FromQuery] UnpostedReport report)
    {
        try
        {
            if (!ModelState.IsValid)
            {
                return HandleModelValidation();
            }

            var res = await _reportService.GetUnpostedReport(report);

            if (res == null)
            {
                return Ok(ApiResponse.NotFound());
            }
            else
            {
                // If DocType was bound as X, the envelope message reads "X Unposted Report
                // retrieved."; an empty DocType leaves the message starting with a space.
                return Ok(ApiResponse.Success(res, $"{report.DocType} Unposted Report retrieved."));
            }
        }
        catch (SqlException ex)
        {
            _logger.LogError($"SQL Exception occurred {ex}");
            return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
        }
        catch (Exception ex)
        {
            // This log line reads report.DocType, so it reports which document type's unposted
            // query failed.
            _logger.LogError($"Getting {report.DocType} Unposted Report Failed {ex}");
            var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
            return StatusCode(StatusCodes.Status500InternalServerError, response);
        }
    }
}
