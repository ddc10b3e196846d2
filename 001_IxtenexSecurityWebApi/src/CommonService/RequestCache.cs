using System.Data;
using Microsoft.Extensions.Caching.Memory;
using CommonRequestCache = Ixtenex.Service.Common.CommonService.RequestCache;

namespace Ixtenex.Security.WebApi.CommonService
{
    /// <summary>
    /// Keeps the factory's JSON table in the shared library's cache under the key with a sliding
    /// expiry in minutes, and answers one page of it through the cache paginator.
    /// </summary>
    public class RequestCache : IRequestCache
    {
        private readonly CommonRequestCache _requestCache;
        private readonly ICachePaginator _cachePaginator;

        public RequestCache(IMemoryCache memoryCache, ICachePaginator cachePaginator)
        {
            _requestCache = new CommonRequestCache(memoryCache);
            _cachePaginator = cachePaginator;
        }

        public async Task<object> GetOrExecute<T>(string key, Func<Task<T>> action, int pageNumber, int pageSize, int cacheEntryLifeTime)
        {
            // Page size 0 takes every cached row; the paginator cuts the page.
            var table = (DataTable)await _requestCache.GetOrExecute(key, action, 1, 0, cacheEntryLifeTime, "", null);
            return await _cachePaginator.GetPaginator<T>(table, pageNumber, pageSize);
        }

        public void ClearCache(string userCacheKey)
        {
            _requestCache.ClearCache(userCacheKey);
        }
    }
}
