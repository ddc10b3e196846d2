/*
 * Names cache keys, and only UserList, with value 0, is defined.
 */
namespace Ixtenex.Security.WebApi.Enums
{
    public enum CacheKeys
    {
        UserList = 0
    }
}
