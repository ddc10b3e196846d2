/*
 * Service-level counterpart of ILogRepository: it writes one log message and returns an
 * ApiResponse.
 */
using Ixtenex.Security.WebApi.Models.ApiResponse;

namespace Ixtenex.Security.WebApi.Services
{
    public interface ILogService
    {
        Task<ApiResponse> CreateLogAsync(string logMessage);
    }
}
