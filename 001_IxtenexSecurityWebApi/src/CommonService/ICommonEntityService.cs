using System.Data;
using System.Data.SqlClient;

namespace Ixtenex.Security.WebApi.CommonService
{
    /// <summary>
    /// Text queries run on DBConnection; the connection/transaction overloads run stored procedures
    /// inside the caller's transaction. A table with no rows comes back as null.
    /// </summary>
    public interface ICommonEntityService
    {
        Task<DataTable> GetDataTable(string query, SqlParameter[]? parameters = null);

        DataTable ExecuteAndFetchDataTable(SqlConnection connection, SqlTransaction transaction, string procedureName, SqlParameter[]? parameters);

        DataSet ExecuteAndFetchDataset(SqlConnection connection, SqlTransaction transaction, string procedureName, SqlParameter[]? parameters);

        /// <summary>
        /// True when the procedure changed at least one row.
        /// </summary>
        Task<bool> ExecuteStoredProcedure(SqlConnection connection, SqlTransaction transaction, string procedureName, SqlParameter[]? parameters);

        /// <summary>
        /// Columns map to members by their Newtonsoft JSON names.
        /// </summary>
        Task<IEnumerable<T>> GetAllEntitiesAsync<T>(string query, SqlParameter[]? parameters = null);
    }
}
