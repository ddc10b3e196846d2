/*
 * Contract taking a DataTable, a page number and a page size, and returning an untyped result.
 */
using System.Data;

namespace Ixtenex.Security.WebApi.CommonService
{
    public interface ICachePaginator
    {
        Task<object> GetPaginator<T>(DataTable value, int pageNumber, int pageSize);
    }
}
