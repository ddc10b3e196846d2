using System.Data;
using System.Data.SqlClient;

namespace Ixtenex.Security.WebApi.CommonService
{
    /// <summary>
    /// The declared return type is non-nullable, so the compiler won't flag a missing null check.
    /// </summary>
    public interface IDefaultEntityService
    {
        /// <summary>
        ///  Execute the query with parameters, It will be return the result type of datatable, or null when there are no rows.
        /// </summary>
        /// <param name="query"></param>
        /// <param name="parameters"></param>
        /// <returns> result type of data table </returns>
        public Task<DataTable> GetDataTable(string query, SqlParameter[]? parameters = null);
    }
}
