/*
 * Action filter attribute that hides an endpoint by answering 404 Not Found before the action runs
 * whenever the DisableNonProductionControllers configuration value reads true. It reads the
 * configuration from the request's service provider on every call.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Ixtenex.Service.Common.CommonService
{
    public class DisableInProductionAttribute : Attribute, IActionFilter
    {
        public const string disableNonProductionControllersKeyName = "DisableNonProductionControllers";

        public void OnActionExecuted(ActionExecutedContext context)
        {
        }

        public void OnActionExecuting(ActionExecutingContext context)
        {
            var config = context.HttpContext.RequestServices.GetService(typeof(Microsoft.Extensions.Configuration.IConfiguration)) as Microsoft.Extensions.Configuration.IConfiguration;

            // GetValue<bool> yields false when the key is missing, so endpoints stay reachable
            // unless the setting is present and true.
            bool isDisableNonProductionUrl = config.GetValue<bool>(disableNonProductionControllersKeyName);
            // Assigning Result short-circuits the pipeline, so the action itself never runs.
            if (isDisableNonProductionUrl)
                context.Result = new NotFoundResult();

        }
    }
}
