using Ixtenex.Service.Common.Constants;
using Microsoft.AspNetCore.Mvc;

namespace Ixtenex.Service.Common.Controller
{
    public abstract class IxtenexApiController : ControllerBase
    {
        /// <summary>
        /// 400 with an ApiResponse: code -5, the messages of the invalid fields, and the messages per
        /// field as its response.
        /// </summary>
        protected IActionResult HandleModelValidation()
        {
            var errors = ModelState.Where(entry => entry.Value?.Errors.Count > 0)
                .ToDictionary(entry => entry.Key, entry => entry.Value!.Errors.Select(e => string.IsNullOrEmpty(e.ErrorMessage) ? e.Exception?.Message : e.ErrorMessage).ToArray());
            var message = string.Join(" ", errors.Values.SelectMany(messages => messages));
            return BadRequest(ApiResponse.ApiResponse.Failure(ResponseCodes.BadRequestCode, message, errors));
        }
    }
}
