/*
 * Holds the two database connection strings as required settings.
 */
namespace Ixtenex.Security.WebApi.Models;

public class DatabaseConfiguration
{
    public required string DBConnection { get; set; }
    public required string DefaultDBConnection { get; set; }
}
