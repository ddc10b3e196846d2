/*
 * Looks up databases in the default database's directory: one query maps a database key to its
 * connection string, and the other returns the whole list.
 */
using System.Data;
using System.Data.SqlClient;
using Ixtenex.Security.WebApi.CommonService;
using Ixtenex.Security.WebApi.Repositories.DataScripts;

namespace Ixtenex.Security.WebApi.Services
{
    /// <summary>
    /// Reads the company directory (t_s_Database) through the default database.
    /// </summary>
    public class DefaultDbRepository : IDefaultDbRepository
    {
        private readonly IDefaultEntityService _defaultEntityService;

        public DefaultDbRepository(IDefaultEntityService defaultEntityService)
        {
            _defaultEntityService = defaultEntityService;
        }

        public async Task<string> GetConnectionString(string databseKey)
        {
            DataTable table = await _defaultEntityService.GetDataTable(DefaultDbScripts.GetConnectionStringSql(), [new SqlParameter("@sDatabase", databseKey)]);
            // Takes the first row's sConnection. A null table gives null, and a non-string value
            // such as DBNull also gives null through the as cast.
            return table?.Rows[0]["sConnection"] as string;
        }

        public async Task<DataTable> GetDatabase()
        {
            return await _defaultEntityService.GetDataTable(DefaultDbScripts.GetDatabaseSql());
        }
    }
}
