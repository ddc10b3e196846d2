/*
 * Contract pairing a keyed get-or-run lookup, which takes a page number, a page size and a
 * lifetime, with clearing one key's entry.
 */
namespace Ixtenex.Security.WebApi.CommonService
{
    public interface IRequestCache
    {
        Task<object> GetOrExecute<T>(string key, Func<Task<T>> action, int pageNumber, int pageSize, int cacheEntryLifeTime);
        void ClearCache(string userCacheKey);
    }
}
