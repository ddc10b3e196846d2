/*
 * Data-access contract for Gsg orders, wish lists and carts. It returns a summary as a string and
 * details as a data set, and has one delete plus one upsert for each kind.
 */
using System.Data;
using System.Threading.Tasks;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Quantum.Api.Enums;

namespace Ixtenex.Quantum.Api.Repositories;

public interface IGsgTransactionRepository
{
    /// <summary>
    /// Both reads take a be value alongside the Gsg document kind.
    /// </summary>
    Task<string> GetTransactionSummary(GsgDocType docType, int be);
    Task<DataSet> GetTransactionDetails(int id, GsgDocType docType, int be);
    Task<RepositoryResponse> DeleteTransaction(DeleteGsgTransactionRequest request);
    Task<RepositoryResponse> UpsertOrder(OrderRequest request);
    Task<RepositoryResponse> UpsertWishList(WishListRequest request);
    Task<RepositoryResponse> UpsertCart(CartRequest request);
}
