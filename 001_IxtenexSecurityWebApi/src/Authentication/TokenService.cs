using Ixtenex.Security.WebApi.Models;
using TokenClaim = Ixtenex.Service.Common.Authentication.TokenClaim;
using CommonTokenService = Ixtenex.Service.Common.Authentication.TokenService;

namespace Ixtenex.Security.WebApi.Authentication
{
    /// <summary>
    /// Hands on to the shared library's token service: HS256 access and refresh tokens signed with
    /// AuthenticationSettings:TokenKey, carrying the user name, the database key and the user id.
    /// </summary>
    public class TokenService : ITokenService
    {
        private readonly CommonTokenService _tokenService;

        public TokenService(IConfiguration configuration)
        {
            _tokenService = new CommonTokenService(configuration);
        }

        public Tokens CreateToken(string user, string databseKey, int userId)
        {
            return Pair(_tokenService.CreateToken(new TokenClaim { LoginName = user, DataBase = databseKey, UserId = userId }));
        }

        public async Task<Tokens?> RefreshToken(string refershToken)
        {
            return Pair(await _tokenService.RegenerateTokens(refershToken));
        }

        private static Tokens Pair(Ixtenex.Service.Common.Authentication.Tokens tokens) => new() { AccessToken = tokens.AccessToken, RefreshToken = tokens.RefreshToken };
    }
}
