using Ixtenex.Service.Common.Authentication;
using Microsoft.AspNetCore.Http;

namespace Ixtenex.Service.Common.CommonService
{
    /// <summary>
    /// The caller's values, read from the claims of the bearer token that TokenService made. With
    /// no token the numbers are 0 and the strings empty.
    /// </summary>
    public interface IAuthenticationContext
    {
        Task<int> GetUserId(string? x = "");
        Task<int> GetChannelId();
        Task<int> GetEntityId();
        Task<string> GetDatabase();
        string GetToken();
    }

    public class AuthenticationContext : IAuthenticationContext
    {
        private readonly IHttpContextAccessor _contextAccessor;
        private string? _database;

        public AuthenticationContext(IHttpContextAccessor contextAccessor)
        {
            _contextAccessor = contextAccessor;
        }

        /// <summary>
        /// The argument is accepted for the callers' two forms; both give the same id.
        /// </summary>
        public Task<int> GetUserId(string? x = "") => Task.FromResult(Number(TokenService.UserIdClaim));

        public Task<int> GetChannelId() => Task.FromResult(Number(TokenService.ChannelIdClaim));

        public Task<int> GetEntityId() => Task.FromResult(Number(TokenService.EntityIdClaim));

        /// <summary>
        /// The token's DataBase claim; before a token exists (login, password reset), the database
        /// that the company lookup of this request found.
        /// </summary>
        public Task<string> GetDatabase() => Task.FromResult(Claim(TokenService.DataBaseClaim) ?? _database ?? string.Empty);

        public string GetToken()
        {
            string? header = _contextAccessor.HttpContext?.Request.Headers.Authorization;
            return header != null && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : string.Empty;
        }

        internal void UseDatabase(string database) => _database = database;

        private string? Claim(string type) => _contextAccessor.HttpContext?.User.FindFirst(type)?.Value;

        private int Number(string type) => int.TryParse(Claim(type), out int value) ? value : 0;
    }
}
