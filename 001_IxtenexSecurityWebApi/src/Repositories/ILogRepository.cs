/*
 * Contract to write one log message and report the outcome as an ApiResponse.
 */
using Ixtenex.Security.WebApi.Models.ApiResponse;

namespace Ixtenex.Security.WebApi.Repositories
{
    public interface ILogRepository
    {
        Task<ApiResponse> CreateLogAsync(string logMessage);
    }
}
