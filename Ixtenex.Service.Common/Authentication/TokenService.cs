/*
 * Issues and renews a pair of signed JWTs. CreateToken copies a TokenClaim into one claim
 * dictionary and writes two tokens from it that differ only in their TokenType claim and lifetime.
 * RegenerateTokens validates a refresh token with the same key, then requires TokenType "Refresh".
 * It reads the user claims back and passes them to CreateToken, so a renewal carries the same
 * user, database, entity and channel. The key is rebuilt from configuration on every call, so a
 * changed or missing TokenKey shows up at once.
 */
using System.Security.Claims;
using System.Text;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace Ixtenex.Service.Common.Authentication
{
    public interface ITokenService
    {
        Tokens CreateToken(TokenClaim claim);

        /// <summary>
        /// Throws SecurityTokenExpiredException when the refresh token has expired.
        /// </summary>
        Task<Tokens> RegenerateTokens(string refreshToken);
    }

    public class Tokens
    {
        public string? AccessToken { get; set; }
        public string? RefreshToken { get; set; }
        public int TokenExpiryMin { get; set; }
    }

    /// <summary>
    /// What a token carries about its user.
    /// </summary>
    public class TokenClaim
    {
        public string LoginName { get; set; } = string.Empty;
        public int UserId { get; set; }
        public string DataBase { get; set; } = string.Empty;
        public int EntityId { get; set; }
        public int ChannelId { get; set; }
    }

    /// <summary>
    /// HS256 access and refresh tokens signed with AuthenticationSettings:TokenKey (at least 32
    /// characters), valid for TokenExpiryMin and RefreshTokenExpiryMin minutes. Only a token made
    /// as a refresh token regenerates a pair.
    /// </summary>
    public class TokenService : ITokenService
    {
        public const string SettingsSection = "AuthenticationSettings";
        public const string UserIdClaim = "UserId";
        public const string DataBaseClaim = "DataBase";
        public const string EntityIdClaim = "EntityId";
        public const string ChannelIdClaim = "ChannelId";
        private const string TokenTypeClaim = "TokenType";
        private readonly IConfiguration _configuration;
        private readonly ILogger<TokenService>? _logger;
        private readonly JsonWebTokenHandler _handler = new();

        public TokenService(IConfiguration configuration, ILogger<TokenService>? logger = null)
        {
            _configuration = configuration;
            _logger = logger;
        }

        /// <summary>
        /// The key is the UTF-8 bytes of the configured text. If the setting is missing, every
        /// create and validate call throws InvalidOperationException.
        /// </summary>
        public static SymmetricSecurityKey SigningKey(IConfiguration configuration) =>
            new(Encoding.UTF8.GetBytes(configuration[$"{SettingsSection}:TokenKey"] ?? throw new InvalidOperationException($"{SettingsSection}:TokenKey is not set.")));

        /// <summary>
        /// A ClockSkew of zero makes a token fail exactly at its Expires time, with no grace
        /// period. Issuer and audience are never written into the tokens, so they are not checked.
        /// </summary>
        public static TokenValidationParameters ValidationParameters(IConfiguration configuration) => new()
        {
            ValidateIssuer = false,
            ValidateAudience = false,
            ClockSkew = TimeSpan.Zero,
            IssuerSigningKey = SigningKey(configuration)
        };

        public Tokens CreateToken(TokenClaim claim)
        {
            // Numbers are stored as strings and parsed back by Number, so a UserId of 42 travels
            // as "42". A null LoginName or DataBase becomes an empty string.
            var claims = new Dictionary<string, object>
            {
                [ClaimTypes.Name] = claim.LoginName ?? string.Empty,
                [UserIdClaim] = claim.UserId.ToString(),
                [DataBaseClaim] = claim.DataBase ?? string.Empty,
                [EntityIdClaim] = claim.EntityId.ToString(),
                [ChannelIdClaim] = claim.ChannelId.ToString()
            };
            // The access lifetime is read once, so the returned TokenExpiryMin always matches the
            // access token. GetValue<int> gives 0 when the setting is absent, which makes the
            // token expire as it is created.
            int expiryMin = Minutes("TokenExpiryMin");
            return new Tokens
            {
                AccessToken = Write(claims, "Access", expiryMin),
                RefreshToken = Write(claims, "Refresh", Minutes("RefreshTokenExpiryMin")),
                TokenExpiryMin = expiryMin
            };
        }

        public async Task<Tokens> RegenerateTokens(string refreshToken)
        {
            // ValidateTokenAsync reports failure through IsValid and Exception instead of
            // throwing.
            var result = await _handler.ValidateTokenAsync(refreshToken, ValidationParameters(_configuration));
            if (!result.IsValid)
            {
                _logger?.LogInformation("Refresh token rejected: {Message}", result.Exception?.Message);
                // Rethrowing the handler's own exception lets an expired token surface as
                // SecurityTokenExpiredException.
                throw result.Exception!;
            }
            // An access token carries the same user claims. Without this check, it could also
            // renew a pair.
            if (Text(result.Claims, TokenTypeClaim) != "Refresh")
                throw new SecurityTokenValidationException("Not a refresh token.");
            // A missing or non-numeric claim turns into 0 or an empty string, not an error.
            return CreateToken(new TokenClaim
            {
                LoginName = Text(result.Claims, ClaimTypes.Name) ?? string.Empty,
                UserId = Number(result.Claims, UserIdClaim),
                DataBase = Text(result.Claims, DataBaseClaim) ?? string.Empty,
                EntityId = Number(result.Claims, EntityIdClaim),
                ChannelId = Number(result.Claims, ChannelIdClaim)
            });
        }

        private static string? Text(IDictionary<string, object> claims, string type) =>
            claims.TryGetValue(type, out var value) ? value as string : null;

        private static int Number(IDictionary<string, object> claims, string type) =>
            int.TryParse(Text(claims, type), out int value) ? value : 0;

        private int Minutes(string key) => _configuration.GetValue<int>($"{SettingsSection}:{key}");

        /// <summary>
        /// The shared dictionary is copied before TokenType is added, so the access token and the
        /// refresh token never see each other's type.
        /// </summary>
        private string Write(Dictionary<string, object> claims, string tokenType, int expiryMinutes)
        {
            return _handler.CreateToken(new SecurityTokenDescriptor
            {
                Claims = new Dictionary<string, object>(claims) { [TokenTypeClaim] = tokenType },
                Expires = DateTime.UtcNow.AddMinutes(expiryMinutes),
                SigningCredentials = new SigningCredentials(SigningKey(_configuration), SecurityAlgorithms.HmacSha256)
            });
        }
    }
}
