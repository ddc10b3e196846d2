using System.Data;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Ixtenex.Service.Common.CommonService
{
    public interface IRequestCache
    {
        Task<object> GetOrExecute<T>(string key, Func<Task<T>> factory, int pageNumber, int pageSize, int slidingMinutes, string searchColumn, string? search);
        void ClearCache(string key);
    }

    /// <summary>
    /// Keeps the factory's result (the JSON of a DataTable) under the key with a sliding expiry, and
    /// answers one page of it as a DataTable: the rows whose cells contain the search text (only the
    /// searchColumn's cells when one is named), page 1 first. A failed factory caches nothing.
    /// </summary>
    public class RequestCache : IRequestCache
    {
        private readonly IMemoryCache _memoryCache;
        private readonly ILogger<RequestCache>? _logger;

        public RequestCache(IMemoryCache memoryCache, ILogger<RequestCache>? logger = null)
        {
            _memoryCache = memoryCache;
            _logger = logger;
        }

        /// <summary>
        /// slidingMinutes 0 or less keeps an entry one minute; pageSize 0 or less answers every row;
        /// pageNumber below 1 is page 1.
        /// </summary>
        public async Task<object> GetOrExecute<T>(string key, Func<Task<T>> factory, int pageNumber, int pageSize, int slidingMinutes, string searchColumn, string? search)
        {
            var table = await _memoryCache.GetOrCreateAsync(key, async entry =>
            {
                entry.SlidingExpiration = TimeSpan.FromMinutes(slidingMinutes > 0 ? slidingMinutes : 1);
                T result = await factory();
                _logger?.LogInformation("Cached {Key}", key);
                return JsonConvert.DeserializeObject<DataTable>(result as string ?? JsonConvert.SerializeObject(result)) ?? new DataTable();
            }) ?? new DataTable();

            IEnumerable<DataRow> rows = table.AsEnumerable();
            if (!string.IsNullOrWhiteSpace(search))
            {
                var columns = table.Columns.Cast<DataColumn>().Where(c => string.IsNullOrEmpty(searchColumn) || c.ColumnName.Equals(searchColumn, StringComparison.OrdinalIgnoreCase)).ToList();
                rows = rows.Where(row => columns.Any(c => row[c]?.ToString()?.Contains(search.Trim(), StringComparison.OrdinalIgnoreCase) == true));
            }
            if (pageSize > 0)
                rows = rows.Skip((Math.Max(pageNumber, 1) - 1) * pageSize).Take(pageSize);

            var page = table.Clone();
            foreach (var row in rows)
                page.ImportRow(row);
            return page;
        }

        public void ClearCache(string key)
        {
            _memoryCache.Remove(key);
        }
    }
}
