/*
 * ASP.NET Core middleware that gives each request a correlation id. It reuses the first
 * X-Correlation-Id value the client sent, or adds a new GUID to the request headers. It then
 * registers a callback that copies the id onto the response, and only after that passes the
 * request on.
 */
using Serilog.Context;

namespace Ixtenex.Security.WebApi.CommonService
{
    public class CorrelationIdMiddleware
    {
        private readonly RequestDelegate _request;
        const string _correlationIdHeader = "X-Correlation-Id";
        public CorrelationIdMiddleware(RequestDelegate request)
        {
            _request = request;
        }

        public async Task InvokeAsync(HttpContext httpContext)
        {
            string correlationId = null;
            if(httpContext.Request.Headers.TryGetValue(_correlationIdHeader,out var correlationIds))
            {
                correlationId = correlationIds.FirstOrDefault();
            }
            else
            {
                correlationId = Guid.NewGuid().ToString();
                httpContext.Request.Headers.Append(_correlationIdHeader, correlationId);
            }

            // OnStarting runs just before the response headers go out, so the header can still be
            // added after later middleware has written them.
            httpContext.Response.OnStarting(() =>
            {
                if(!httpContext.Response.Headers.TryGetValue(_correlationIdHeader, out var responseIds))
                {
                    httpContext.Response.Headers.Append(_correlationIdHeader, correlationId);
                }
                return Task.CompletedTask;
            });
            await _request(httpContext);
        }
    }
}
