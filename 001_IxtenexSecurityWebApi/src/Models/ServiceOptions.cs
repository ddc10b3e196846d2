/*
 * Required service name and version settings.
 */
namespace Ixtenex.Security.WebApi.Models;

public class ServiceOptions
{
    public required string ServiceName { get; set; }
    public required string ServiceVersion { get; set; }
}
