/*
 * Service for lookup data such as tags, product units, stock, master details, rates, subcategories
 * and addresses, most of which forward to ITagRepository unchanged. Only GetProducts adds
 * behavior. It keys a cache entry on the product filters and can clear that entry first.
 * IRequestCache then serves the list or runs the repository query, with the sliding expiry read
 * from configuration.
 */
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Repositories;
using System.Data;
using Microsoft.Extensions.Configuration;
using Ixtenex.Service.Common.CommonService;
using Ixtenex.Quantum.Api.Enums;
using Ixtenex.Service.Common.ApiResponse;

namespace Ixtenex.Quantum.Api.Services
{
    public class TagService : ITagService
    {
        private readonly ITagRepository _tagRepository;
        /// <summary>
        /// The configuration and the cache are used only by GetProducts.
        /// </summary>
        private readonly IConfiguration _configuration;
        private readonly IRequestCache _cache;
        
        public TagService(ITagRepository tagRepository,IConfiguration configuration, IRequestCache cache)
        {
            _tagRepository = tagRepository;
            _configuration = configuration;
            _cache = cache;
        }
        public async Task<DataTable> GetTagList(TagListRequest tagListRequest)
        {
            return await _tagRepository.GetTagList(tagListRequest);
        }
        public async Task<DataTable> GetProductUnit(ProductUnitRequest request)
        {
            return await _tagRepository.GetProductUnit(request);
        }
        public async Task<DataTable> GetStock(StockRequest request)
        {
            return await _tagRepository.GetStock(request);
        }
        public async Task<DataTable> GetMasterDetails(MasterDetailsRequest request)
        {
            return await _tagRepository.GetMasterDetails(request);
        }
        public async Task<DataTable> GetProductRate(ProductRateRequest request)
        {
            return await _tagRepository.GetProductRate(request);
        }
        public async Task<object> GetProducts(ProductSummaryRequest summaryRequest)
        {
            // A missing CacheSlidingExpirationMinutes setting converts to 0, and non-numeric text
            // throws.
            int timeLimit = Convert.ToInt32(_configuration.GetSection("CacheSlidingExpirationMinutes").Value);
            // The key joins ProductList and every filter of the query, so each filtered product
            // list keeps its own cache entry.
            string cacheKey = $"{CacheKeys.ProductList.ToString() }{summaryRequest.Category}_{summaryRequest.SubCategory}_{summaryRequest.ItemBrand}_{summaryRequest.Type}_{summaryRequest.Be}";

            // RefreshFlag removes the list's entry first, forcing a fresh repository query.
            if (summaryRequest.RefreshFlag)
            {
                _cache.ClearCache(cacheKey);
            }

            // Unlike the GSG transaction list, the key holds no user or channel, so callers with
            // the same filters share one entry. Paging and search go to the cache, while the
            // repository receives the whole request.
            return await _cache.GetOrExecute(
                   cacheKey,
                   async () =>
                   {
                       return await _tagRepository.GetProducts(summaryRequest);
                   },
                   summaryRequest.PageNumber, summaryRequest.PageSize, timeLimit, "", summaryRequest.Search
               );
        }
        public async Task<DataTable> GetSubcategoryByCategory(int be,int category)
        {
            return await _tagRepository.GetSubcategoryByCategory(be,category);
        }
        /// <summary>
        /// UpsertAddress is the only write here and returns the repository's RepositoryResponse as
        /// it is given.
        /// </summary>
        public async Task<RepositoryResponse> UpsertAddress(AddressRequest request)
        {
            return await _tagRepository.UpsertAddress(request);
        }
        public async Task<DataTable> GetAddressDetails(AddressDetailsRequest request)
        {
            return await _tagRepository.GetAddressDetails(request);
        }

    }
}
