/*
 * Typed option classes for token settings and user-cache expiry; every property is required, so
 * object initializers must set each one.
 */
namespace Ixtenex.Security.WebApi.Models;

public class AuthenticationSettings
{
    public required string TokenID { get; set; }
    public required string TokenDescription { get; set; }
    public required string TokenName { get; set; }
    public required string TokenFormat { get; set; }
    public required string TokenScheme { get; set; }
    /// <summary>
    /// Both expiry values are counts of minutes.
    /// </summary>
    public required int TokenExpiryMin { get; set; }
    public required int RefreshTokenExpiryMin { get; set; }
    public required string TokenKey { get; set; }
    public required string TokenExpiryHeader { get; set; }
}

public class CacheSettings
{
    /// <summary>
    /// UserService reads this value as the sliding expiration, in minutes, for the cached user
    /// list.
    /// </summary>
    public required int UserSlidingExpirationMinutes { get; set; }
}
