/*
 * Forwards database lookups to the injected repository: a connection string for a given key, and a
 * table describing the databases. Each result is returned exactly as the repository produces it.
 */
using Microsoft.Extensions.Logging;
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
    public class DefaultDbService : IDefaultDbService
    {
        private IDefaultDbRepository _databaseRepository;
        private ILogger<UserService> _logger;

        public DefaultDbService(IDefaultDbRepository databaseRepository, ILogger<UserService> logger)
        {
            _databaseRepository = databaseRepository;
            _logger = logger;
        }
        public async Task<string> GetConnectionString(string databseKey)
        {
            return await _databaseRepository.GetConnectionString(databseKey);
        }

        public async Task<DataTable> GetDatabase()
        {
            return await _databaseRepository.GetDatabase();
        }

    }
}
