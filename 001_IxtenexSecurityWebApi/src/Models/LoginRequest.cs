/*
 * Login input: user name, password and target database name.
 */
namespace Ixtenex.Security.WebApi.Models;

public class LoginRequest
{
    public string? Username { get; set; }
    public string? Password { get; set; }
    public string? Database { get; set; }
}
