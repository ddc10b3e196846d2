/*
 * Cuts one page out of a DataTable. It skips (pageNumber - 1) * pageSize rows and copies the next
 * pageSize rows into an empty clone that has the same columns. The page comes back as an already
 * completed task, and any failure is logged and rethrown.
 */
using Serilog.Core;
using Serilog.Core.Filters;
using Ixtenex.Security.WebApi.Models;
using System.Data;

namespace Ixtenex.Security.WebApi.CommonService
{
    public class CachePaginator: ICachePaginator
    {
        private ILogger<CachePaginator> _logger;

        public CachePaginator(ILogger<CachePaginator> logger)
        {
            _logger = logger;
        }

        public Task<object> GetPaginator<T>(DataTable cacheData, int pageNumber, int pageSize)
        {
            try
            {
                _logger.LogInformation("Getting paginator data");

                // Page numbers start at 1, so page 3 with a size of 10 skips 20 rows. A page past
                // the end gives an empty table.
                var skip = (pageNumber - 1) * pageSize;
                var paginatedQuery = cacheData.AsEnumerable().Skip(skip)
                    .Take(pageSize);

                var dataTable = cacheData.Clone();

                foreach (var row in paginatedQuery)
                {
                    dataTable.ImportRow(row);
                }

                return Task.FromResult((object)dataTable);
            }catch (Exception ex)
            {
                _logger.LogError($"Error Paginating :{ex.Message}");
                throw;
            }
        }
    }
}
