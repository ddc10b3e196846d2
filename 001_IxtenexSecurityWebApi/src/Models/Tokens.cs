/*
 * Holds an access token and its refresh token as a pair.
 */
namespace Ixtenex.Security.WebApi.Models;

public class Tokens
{
    public string? AccessToken { get; set; }
    public string? RefreshToken { get; set; }
}
