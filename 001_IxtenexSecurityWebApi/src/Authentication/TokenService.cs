using System.Security.Claims;
using System.Text;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Ixtenex.Security.WebApi.Models;

namespace Ixtenex.Security.WebApi.Authentication
{
    /// <summary>
    /// HS256 access and refresh tokens signed with AuthenticationSettings.TokenKey. Both carry the
    /// user name, the database key and the user id; a refresh token is only taken as one.
    /// </summary>
    public class TokenService : ITokenService
    {
        public const string DataBaseClaim = "DataBase";
        public const string UserIdClaim = "UserId";
        private const string TokenTypeClaim = "TokenType";
        private readonly AuthenticationSettings _settings;
        private readonly JsonWebTokenHandler _handler = new();

        public TokenService(IOptions<AuthenticationSettings> settings)
        {
            _settings = settings.Value;
        }

        public static SymmetricSecurityKey SigningKey(string tokenKey) => new(Encoding.UTF8.GetBytes(tokenKey));

        public Tokens CreateToken(string user, string databseKey, int userId)
        {
            var claims = new Dictionary<string, object>
            {
                [ClaimTypes.Name] = user,
                [DataBaseClaim] = databseKey ?? string.Empty,
                [UserIdClaim] = userId.ToString()
            };
            return new Tokens
            {
                AccessToken = Write(claims, "Access", _settings.TokenExpiryMin),
                RefreshToken = Write(claims, "Refresh", _settings.RefreshTokenExpiryMin)
            };
        }

        public async Task<Tokens?> RefreshToken(string refershToken)
        {
            var result = await _handler.ValidateTokenAsync(refershToken, new TokenValidationParameters
            {
                ValidateIssuer = false,
                ValidateAudience = false,
                ClockSkew = TimeSpan.Zero,
                IssuerSigningKey = SigningKey(_settings.TokenKey)
            });
            if (!result.IsValid)
                throw result.Exception;
            if (!result.Claims.TryGetValue(TokenTypeClaim, out var tokenType) || tokenType as string != "Refresh")
                throw new SecurityTokenValidationException("Not a refresh token");
            return CreateToken((string)result.Claims[ClaimTypes.Name], (string)result.Claims[DataBaseClaim], int.Parse((string)result.Claims[UserIdClaim]));
        }

        private string Write(Dictionary<string, object> claims, string tokenType, int expiryMinutes)
        {
            return _handler.CreateToken(new SecurityTokenDescriptor
            {
                Claims = new Dictionary<string, object>(claims) { [TokenTypeClaim] = tokenType },
                Expires = DateTime.UtcNow.AddMinutes(expiryMinutes),
                SigningCredentials = new SigningCredentials(SigningKey(_settings.TokenKey), SecurityAlgorithms.HmacSha256)
            });
        }
    }
}
