/*
 * A stored refresh token for a user name; IsActive starts as true.
 */
namespace Ixtenex.Security.WebApi.Models;

public class UserRefreshTokens
{
    public int Id { get; set; }
    public string? UserName { get; set; }
    public string? RefreshToken { get; set; }
    public bool IsActive { get; set; } = true;
}
