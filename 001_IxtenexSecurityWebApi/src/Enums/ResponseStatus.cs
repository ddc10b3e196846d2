/*
 * Outcome flag in which Success is 0 and Failure is 1, both set explicitly.
 */
namespace Ixtenex.Security.WebApi.Enums
{
    public enum ResponseStatus
    {
        Success = 0,
        Failure = 1
    }
}
