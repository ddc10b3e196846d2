/*
 * Wraps IUserRepository. UpsertUser adds success or failure logging, GetUser picks the first
 * matching row, and GetUserCache serves the user list through IRequestCache. The cached list is
 * stored under the CacheKeys.UserList name with a sliding expiration taken from CacheSettings. The
 * other methods return repository results unchanged.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using Ixtenex.Security.WebApi.CommonService;
using Ixtenex.Security.WebApi.Enums;
using Ixtenex.Security.WebApi.Models;
using System.Data;

namespace Ixtenex.Security.WebApi.Services;

public class UserService : IUserService
{
    private readonly IUserRepository _userRepository;
    private readonly ILogger<UserService> _logger;
    private readonly IRequestCache _cache;
    private readonly CacheSettings _cacheSettings;

    public UserService(IRequestCache cache, IMemoryCache memoryCache, IUserRepository userRepository, IOptions<CacheSettings> cacheSettings, ILogger<UserService> logger)
    {
        _userRepository = userRepository;
        _logger = logger;
        _cache = cache;
        // The options value is read once here, so later configuration changes do not reach this
        // instance.
        _cacheSettings = cacheSettings.Value;
    }

    public async Task<bool> UpsertUser(UserRequest user)
    {
        var data = await _userRepository.UpsertUserDetails(user);
        if (data)
        {
            _logger.LogInformation("User upserted");
            return true;
        }
        else
        {
            _logger.LogError("Upserting User failed");
            return false;
        }
    }

    public async Task<IEnumerable<User>?> GetAllUsers()
    {
        return await _userRepository.GetAllUsers();
    }

    public async Task<UserResponse?> GetUser(string userName)
    {
        var result = await _userRepository.GetUser(userName);
        // Yields null when the repository returns null or an empty sequence; with several matches
        // only the first is returned.
        return result?.FirstOrDefault();
    }

    public async Task<dynamic?> GetUserCache(bool refreshFlag, int pageNumber, int pageSize)
    {
        int slidingExpirationMinutes = _cacheSettings.UserSlidingExpirationMinutes;

        // Removing the entry first forces the GetOrExecute call below to reload from the
        // repository instead of serving the cached list.
        if (refreshFlag)
        {
            _cache.ClearCache(CacheKeys.UserList.ToString());
        }

        // The repository delegate runs only when the cache has no entry for the key; the page
        // number and size are passed through to the cache along with the sliding expiration in
        // minutes.
        return await _cache.GetOrExecute(
                    CacheKeys.UserList.ToString(),
                    async () =>
                    {
                        return await _userRepository.GetUserCacheData();
                    },
                    pageNumber,
                    pageSize,
                    slidingExpirationMinutes);
    }

    public async Task<RepositoryResponse?> InsertUser(UserRequest user)
    {
        return await _userRepository.InsertUser(user);
    }

    public async Task<DataTable?> GetUserData()
    {
        return await _userRepository.GetUserData();
    }
}
