/*
 * Names the cached collections: transaction, Gsg transaction and product lists.
 */
namespace Ixtenex.Quantum.Api.Enums;

public enum CacheKeys
{
    TransactionList,
    GsgTransactionList,
    ProductList
}
