/*
 * Holds the outcome of an authentication attempt and the issued token string.
 */
namespace Ixtenex.Security.WebApi.Models.ApiResponse;

public class AuthenticationResponse
{
    public bool IsAuthenticated { get; set; }
    public string? Token { get; set; }
}
