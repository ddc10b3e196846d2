/*
 * Error categories with fixed values: NONE is 0, CONFLICT is 1, INVALID is 2.
 */
namespace Ixtenex.Security.WebApi.Enums
{
    public enum ErrorType
    {
        NONE = 0,
        CONFLICT = 1,
        INVALID = 2
    }
}
