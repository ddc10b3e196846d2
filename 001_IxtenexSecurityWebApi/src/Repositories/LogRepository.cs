/*
 * Appends a message to a per-day text log under the folder named by the LogApiFilePath setting. It
 * creates year and month subfolders as needed, returns a Created ApiResponse, and logs and
 * rethrows any failure.
 */
using Microsoft.Extensions.Configuration;
using Ixtenex.Security.WebApi.Controllers;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Models.ApiResponse;
using System.Data.SqlClient;

namespace Ixtenex.Security.WebApi.Repositories
{
    public class LogRepository : ILogRepository
    {
        private readonly ILogger<LogRepository> _logger;
        private readonly IConfiguration _configuration;

        public LogRepository(ILogger<LogRepository> logger, IConfiguration configuration)
        {
            _logger = logger;
            _configuration = configuration;
        }

        public async Task<ApiResponse> CreateLogAsync(string logMessage)
        {
            try
            {
                string? directory = _configuration.GetSection("LogApiFilePath").Value;
                // The year is appended directly to the configured value, so that value needs its
                // own trailing separator; months are not zero-padded, so March gives a folder
                // named 3.
                directory = directory + DateTime.Now.Year.ToString() + "\\" + DateTime.Now.Month.ToString();

                Directory.CreateDirectory(directory);
                // The file name follows the current culture's short date format, with any slash
                // turned into a dash so that it stays a file name.
                directory = Path.Combine(directory, DateTime.Now.Date.ToShortDateString().Replace('/', '-') + ".log");

                // The file is chosen by the local date, but each entry is stamped with UTC time
                // and followed by a blank line.
                File.AppendAllText(directory, DateTime.UtcNow.ToString() + "  " + logMessage + Environment.NewLine + Environment.NewLine);
                return ApiResponse.Created("Message Logged successfully.", null);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
    }
}
