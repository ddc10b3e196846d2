/*
 * Contract that resolves a connection string from a database key and lists databases.
 */
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
    public interface IDefaultDbRepository
    {
        Task<string> GetConnectionString(string databseKey);

        Task<DataTable> GetDatabase();
    }
}
