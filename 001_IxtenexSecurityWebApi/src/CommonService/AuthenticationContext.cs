/*
 * Resolves the caller's user id and database connection from the bearer token's claims. The shared
 * context reads the claims, and the database key it yields is then looked up in the default
 * database's directory to get a connection string.
 */
using Ixtenex.Security.WebApi.Services;
using CommonAuthenticationContext = Ixtenex.Service.Common.CommonService.AuthenticationContext;

namespace Ixtenex.Security.WebApi.CommonService
{
    /// <summary>
    /// Reads the caller's values from the claims of the bearer token, through the shared library.
    /// </summary>
    public class AuthenticationContext : IAuthenticationContext
    {
        private readonly CommonAuthenticationContext _authenticationContext;
        private readonly IDefaultDbRepository _defaultDbRepository;

        public AuthenticationContext(IHttpContextAccessor contextAccessor, IDefaultDbRepository defaultDbRepository)
        {
            _authenticationContext = new CommonAuthenticationContext(contextAccessor);
            _defaultDbRepository = defaultDbRepository;
        }

        public async Task<string> GetConnection()
        {
            // The database key is awaited from the token first and then resolved through the
            // directory query; a null table from that query gives a null connection string.
            return await _defaultDbRepository.GetConnectionString(await _authenticationContext.GetDatabase());
        }

        public Task<int> GetUserId()
        {
            return _authenticationContext.GetUserId();
        }
    }
}
