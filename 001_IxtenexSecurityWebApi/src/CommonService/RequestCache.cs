using System.Data;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;

namespace Ixtenex.Security.WebApi.CommonService
{
    /// <summary>
    /// Keeps the factory's JSON table in memory under the key with a sliding expiry in minutes, and
    /// answers one page of it through the cache paginator.
    /// </summary>
    public class RequestCache : IRequestCache
    {
        private readonly IMemoryCache _memoryCache;
        private readonly ICachePaginator _cachePaginator;

        public RequestCache(IMemoryCache memoryCache, ICachePaginator cachePaginator)
        {
            _memoryCache = memoryCache;
            _cachePaginator = cachePaginator;
        }

        public async Task<object> GetOrExecute<T>(string key, Func<Task<T>> action, int pageNumber, int pageSize, int cacheEntryLifeTime)
        {
            var cached = await _memoryCache.GetOrCreateAsync(key, async entry =>
            {
                entry.SlidingExpiration = TimeSpan.FromMinutes(cacheEntryLifeTime > 0 ? cacheEntryLifeTime : 1);
                return await action();
            });
            var table = JsonConvert.DeserializeObject<DataTable>(cached as string ?? JsonConvert.SerializeObject(cached)) ?? new DataTable();
            return await _cachePaginator.GetPaginator<T>(table, pageNumber, pageSize);
        }

        public void ClearCache(string userCacheKey)
        {
            _memoryCache.Remove(userCacheKey);
        }
    }
}
