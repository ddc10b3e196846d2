/*
 * Service-level counterpart of IDefaultDbRepository: it resolves a connection string by key and
 * lists databases.
 */
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
    public interface IDefaultDbService
    {
        Task<string> GetConnectionString(string databseKey);

        Task<DataTable> GetDatabase();
    }
}
