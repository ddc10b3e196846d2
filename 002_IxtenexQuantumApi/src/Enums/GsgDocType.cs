/*
 * Gsg document kinds with explicit values 1 to 3, so zero matches no member.
 */
namespace Ixtenex.Quantum.Api.Enums;

public enum GsgDocType
{
    Order = 1,
    WishList = 2,
    Cart = 3
}
