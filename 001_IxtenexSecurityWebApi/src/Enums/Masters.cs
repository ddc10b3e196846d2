/*
 * Master data kinds numbered 0 to 12, and because each value is set explicitly, reordering the
 * members does not change any number.
 */
namespace Ixtenex.Security.WebApi.Enums
{
    public enum Masters
    {
        Customer=0,
        Warehouse=1,
        SalesMan=2,
        Outlet=3,
        Location=4,
        Product=5,
        Bank=6,
        Company=7,
        Unit=8,
        PriceList=9,
        City=10,
        Country=11,
        Department=12,
    }
}
