using Ixtenex.Security.WebApi.Authentication;
using Ixtenex.Security.WebApi.Services;

namespace Ixtenex.Security.WebApi.CommonService
{
    /// <summary>
    /// Reads the caller's values from the claims of the bearer token that TokenService made.
    /// </summary>
    public class AuthenticationContext : IAuthenticationContext
    {
        private readonly IHttpContextAccessor _contextAccessor;
        private readonly IDefaultDbRepository _defaultDbRepository;

        public AuthenticationContext(IHttpContextAccessor contextAccessor, IDefaultDbRepository defaultDbRepository)
        {
            _contextAccessor = contextAccessor;
            _defaultDbRepository = defaultDbRepository;
        }

        public async Task<string> GetConnection()
        {
            return await _defaultDbRepository.GetConnectionString(Claim(TokenService.DataBaseClaim));
        }

        public Task<int> GetUserId()
        {
            return Task.FromResult(int.TryParse(Claim(TokenService.UserIdClaim), out int userId) ? userId : 0);
        }

        private string? Claim(string type) => _contextAccessor.HttpContext?.User.FindFirst(type)?.Value;
    }
}
