/*
 * Service layer for GSG transactions that mostly forwards to IGsgTransactionRepository. It adds
 * caching for the summary list and an optional posting step after an order is saved.
 * GetTransactionSummary builds a cache key per user and channel, and IRequestCache either serves
 * the stored list or runs the repository query. UpsertOrder saves first and, when configured,
 * triggers Focus posting through IBackgroundApiCaller. A failed posting becomes an error response
 * that still carries the saved id. The other methods pass their arguments straight through.
 */
using AutoMapper;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Ixtenex.Quantum.Api.Enums;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Repositories;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.CommonService;
using System.Data;
using System.Text.Json;

namespace Ixtenex.Quantum.Api.Services
{
    public class GsgTransactionService : IGsgTransactionService
    {
        private readonly IGsgTransactionRepository _transactionRepository;
        private readonly IRequestCache _cache;
        private readonly IConfiguration _configuration;
        private readonly IAuthenticationContext _authenticationContext;
        private readonly IFileService _fileService;
        private readonly IMapper _mapper;
        private readonly DocumentSettings _documentSettings;
        /// <summary>
        /// The logger is typed on TransactionService, so entries from this class are written under
        /// that category.
        /// </summary>
        private readonly ILogger<TransactionService> _logger;
        private readonly IBackgroundApiCaller _backgroundApiCaller;
        private readonly IEmailService _emailService;

        public GsgTransactionService(IGsgTransactionRepository transactionRepository, IRequestCache cache, IConfiguration configuration,
        IAuthenticationContext authenticationContext, IFileService fileService, IMapper mapper, IOptions<DocumentSettings> documentSettings,
        ILogger<TransactionService> logger, IBackgroundApiCaller backgroundApiCaller, IEmailService emailService)
        {
            _transactionRepository = transactionRepository;
            _cache = cache;
            _configuration = configuration;
            _authenticationContext = authenticationContext;
            _fileService = fileService;
            _mapper = mapper;
            _documentSettings = documentSettings.Value;
            _logger = logger;
            _backgroundApiCaller = backgroundApiCaller;
            _emailService = emailService;
        }
        public async Task<object> GetTransactionSummary(GsgSummaryRequest summaryRequest)
        {
            // Convert.ToInt32 turns a missing CacheSlidingExpirationMinutes value (null) into 0
            // and throws on text that is not a whole number.
            int timeLimit = Convert.ToInt32(_configuration.GetSection("CacheSlidingExpirationMinutes").Value);
            // The key joins the list name, DocType, Be, the caller and the channel, so each list
            // that the procedure can answer gets its own cache entry.
            string cacheKey = $"{CacheKeys.GsgTransactionList.ToString()}{summaryRequest.DocType}_{summaryRequest.Be}_{await _authenticationContext.GetUserId()}_{await _authenticationContext.GetChannelId()}";

            // Removing the entry before GetOrExecute makes the loader run again for this key.
            if (summaryRequest.RefreshFlag)
            {
                _cache.ClearCache(cacheKey);
            }

            // The repository call receives only DocType and Be. The page number, page size,
            // sliding minutes, an empty string and the search text go to the cache along with the
            // loader.
            return await _cache.GetOrExecute(
                   cacheKey,
                   async () =>
                   {
                       return await _transactionRepository.GetTransactionSummary(summaryRequest.DocType,summaryRequest.Be);
                   },
                   summaryRequest.PageNumber, summaryRequest.PageSize, timeLimit, "", summaryRequest.Search
               );
        }
        public async Task<DataSet> GetTransactionDetails(int id, GsgDocType docType, int be)
        {
            return await _transactionRepository.GetTransactionDetails(id, docType, be);
        }
        public async Task<RepositoryResponse> UpsertOrder(OrderRequest request)
        {
            RepositoryResponse response = await _transactionRepository.UpsertOrder(request);
            // Posting runs only when the save returned a positive id and FocusPosting:PostToFocus
            // is true. GetValue<bool> yields false when the setting is absent.
            if (response.OutputId > 0 && _configuration.GetValue<bool>("FocusPosting:PostToFocus"))
            {
                var token = _authenticationContext.GetToken();
                // A null BE is sent as 0, and the document type is passed as the integer value of
                // GsgDocType.Order.
                var result = await _backgroundApiCaller.TriggerFocusPostingForGsg(response.OutputId, (int)GsgDocType.Order, request.BE.GetValueOrDefault(), request.Country, token);
                // Only the exact string Success counts as success. Any other result returns Item2
                // as the message with ReferentialConstraintsFailed, and OutputId keeps the id of
                // the order that is already saved.
                if (result.Item1 == "Success")
                {
                    return response;
                }
                else
                {
                    return new RepositoryResponse
                    {

                        OutputMessage = result.Item2,
                        Data = null,
                        ErrorType = Service.Common.Enums.ErrorType.ReferentialConstraintsFailed,
                        OutputId = response.OutputId

                    };
                }
            }
            else
            {
                return response;
            }
        }
        public async Task<RepositoryResponse> DeleteTransaction(DeleteGsgTransactionRequest request)
        {

            try
            {
                return await _transactionRepository.DeleteTransaction(request);
            }
            catch (Exception ex)
            {
                _logger.LogError($"Error occured:{ex}");
                // A bare throw rethrows the same exception with its original stack trace after
                // logging.
                throw;
            }

        }
        public async Task<RepositoryResponse> UpsertWishList(WishListRequest request)
        {
            return await _transactionRepository.UpsertWishList(request);
        }
        public async Task<RepositoryResponse> UpsertCart(CartRequest request)
        {
            return await _transactionRepository.UpsertCart(request);
        }
    }
}
