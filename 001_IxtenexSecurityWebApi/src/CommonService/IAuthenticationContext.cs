/*
 * Exposes two async lookups: a string from GetConnection and an integer user id.
 */
using Microsoft.AspNetCore.Connections;

namespace Ixtenex.Security.WebApi.CommonService
{
    public interface IAuthenticationContext
    {
        Task<string> GetConnection();

        Task<int> GetUserId();
    }
}
