// Callers import this namespace; it holds no public type. A namespace exists in an assembly only
// through a type, hence this one.
namespace Ixtenex.Service.Common.DataTransferModels
{
    internal static class NamespaceMarker
    {
    }
}
