using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Ixtenex.Security.WebApi.CommonService;
using Ixtenex.Service.Common.CommonService;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Services;

namespace Ixtenex.Security.WebApi.Controllers;
/// <summary>
/// Controller for Customer CRUD operations
/// </summary>
[ApiController]
[Route("[controller]")]
[DisableInProduction]
public class CustomerController : ControllerBase
{
    /// <summary>
    /// Unlike the other controllers, this one carries DisableInProduction and no Authorize
    /// attribute.
    /// </summary>
    private readonly ICustomerService _customerService;
    private readonly ILogger<CustomerController> _logger;

    /// <summary>
    /// Constructor that takes injected ICustomerService and Logger
    /// </summary>
    public CustomerController(ILogger<CustomerController> logger, ICustomerService customerService)
    {
        _logger = logger;
        _customerService = customerService;
    }

    /// <summary>
    /// Get the customer details in response
    /// </summary>
    /// <returns>Customer details</returns>
    [HttpGet("GetCustomerDetails")]

    public async Task<IActionResult> GetCustomerDetails()
    {
        try
        {
            var customer = await _customerService.GetCustomerDetails();
            // The service result is passed through without the ApiResponse wrapper used elsewhere,
            // and there is no not-found check.
            return Ok(customer);
        }
        catch (Exception ex)
        {
            _logger.LogError($"Getting Employees Details Failed {ex}");
            return Problem(detail: ex.Message);//returns 500-internal server error
        }
    }
}
