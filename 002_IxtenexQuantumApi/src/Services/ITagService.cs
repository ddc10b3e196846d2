/*
 * Service contract for lookup data that matches the tag repository member for member, except
 * GetProducts, which returns dynamic where the repository returns a string.
 */
using System.Data;
using System.Threading.Tasks;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Service.Common.ApiResponse;

namespace Ixtenex.Quantum.Api.Services;

public interface ITagService
{
    Task<DataTable> GetTagList(TagListRequest tagListRequest);
    Task<DataTable> GetProductUnit(ProductUnitRequest request);
    Task<DataTable> GetStock(StockRequest request);
    Task<DataTable> GetMasterDetails(MasterDetailsRequest request);
    Task<DataTable> GetProductRate(ProductRateRequest request);
    Task<dynamic> GetProducts(ProductSummaryRequest summaryRequest);
    Task<DataTable> GetSubcategoryByCategory(int be, int category);
    Task<RepositoryResponse> UpsertAddress(AddressRequest request);
    Task<DataTable> GetAddressDetails(AddressDetailsRequest request);
}
