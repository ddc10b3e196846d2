/*
 * Service contract for Gsg orders, wish lists and carts. Its summary takes a request model instead
 * of the repository's separate arguments and returns dynamic rather than a string. The other
 * members match the repository.
 */
using System.Data;
using System.Threading.Tasks;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Quantum.Api.Enums;

namespace Ixtenex.Quantum.Api.Services;

public interface IGsgTransactionService
{
    Task<dynamic> GetTransactionSummary(GsgSummaryRequest summaryRequest);
    Task<DataSet> GetTransactionDetails(int id, GsgDocType docType, int be);
    Task<RepositoryResponse> UpsertOrder(OrderRequest request);
    Task<RepositoryResponse> DeleteTransaction(DeleteGsgTransactionRequest request);
    Task<RepositoryResponse> UpsertWishList(WishListRequest request);
    Task<RepositoryResponse> UpsertCart(CartRequest request);
}
