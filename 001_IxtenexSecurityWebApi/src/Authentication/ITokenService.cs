using Ixtenex.Security.WebApi.Models;

namespace Ixtenex.Security.WebApi.Authentication
{
    /// <summary>
    /// RefreshToken may return null, so callers must handle a missing token pair.
    /// </summary>
    public interface ITokenService
    {
        /// <summary>
        /// Methos to generate token
        /// </summary>
        public Tokens CreateToken(string user, string databseKey, int userId);

        /// <summary>
        /// Method refresh access token
        /// </summary>
        public Task<Tokens?> RefreshToken(string refershToken);
    }
}
