/*
 * Data-access contract for lookup data (tags, product units, stock, master details, rates,
 * subcategories and addresses), mostly returned as data tables.
 */
using System.Data;
using System.Threading.Tasks;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Service.Common.ApiResponse;

namespace Ixtenex.Quantum.Api.Repositories;

public interface ITagRepository
{
    Task<DataTable> GetTagList(TagListRequest tagListRequest);
    Task<DataTable> GetProductUnit(ProductUnitRequest request);
    Task<DataTable> GetStock(StockRequest stockRequest);
    Task<DataTable> GetMasterDetails(MasterDetailsRequest request);
    Task<DataTable> GetProductRate(ProductRateRequest request);
    /// <summary>
    /// GetProducts returns a string rather than a table, while the matching service member returns
    /// dynamic.
    /// </summary>
    Task<string> GetProducts(ProductSummaryRequest summaryRequest);
    Task<DataTable> GetSubcategoryByCategory(int be,int category);
    Task<RepositoryResponse> UpsertAddress(AddressRequest request);
    Task<DataTable> GetAddressDetails(AddressDetailsRequest request);
}
