/*
 * Writes a log message through the log repository and returns its ApiResponse unchanged. The
 * injected logger is stored, but this method writes nothing to it.
 */
using Microsoft.Extensions.Logging;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Models.ApiResponse;
using Ixtenex.Security.WebApi.Repositories;

namespace Ixtenex.Security.WebApi.Services
{
    public class LogService: ILogService
    {
        private readonly ILogger<LogService> _logger;
        private readonly ILogRepository _logRepository;
        public LogService(ILogger<LogService> logger, ILogRepository logRepository)
        {
            _logger = logger;
            _logRepository = logRepository;
        }

        public async Task<ApiResponse> CreateLogAsync(string logMessage)
        {
            return await _logRepository.CreateLogAsync(logMessage);
        }
    }
}
