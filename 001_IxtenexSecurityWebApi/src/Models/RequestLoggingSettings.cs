/*
 * Required switch that turns request and response logging on or off.
 */
namespace Ixtenex.Security.WebApi.Models;

public class RequestLoggingSettings
{
    public required bool IsRequestResponseLoggingEnabled { get; set; }
}
