/*
 * Coordinates transaction work for purchase requests, quotations, purchase orders and invoices,
 * mostly by forwarding requests to ITransactionRepository and then adding side effects around the
 * result. Summary and quotation-history lists go through IRequestCache, keyed per caller, with a
 * sliding expiration read from configuration. Saves and approvals pass a repository response that
 * carries Data to IEmailService, and the email step can replace that response. PR deletes and PO
 * processing also call IBackgroundApiCaller when the FocusPosting:PostToFocus setting is true.
 * Attachments are stored under UserFilePath, then the database name, then the DocType, and are
 * recorded or removed through the repository.
 */
using AutoMapper;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Ixtenex.Quantum.Api.Enums;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Repositories;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.CommonService;
using Ixtenex.Service.Common.Enums;
using Ixtenex.Service.Common.Models;
using System.Data;
namespace Ixtenex.Quantum.Api.Services
{
    /// <summary>
    /// Every field is set from constructor parameters, and no method changes them afterwards, so
    /// calls share no mutable state here.
    /// </summary>
    public class TransactionService : ITransactionService
    {
        private readonly ITransactionRepository _transactionRepository;
        private readonly IRequestCache _cache;
        private readonly IConfiguration _configuration;
        private readonly IAuthenticationContext _authenticationContext;
        private readonly IFileService _fileService;
        private readonly IMapper _mapper;
        private readonly DocumentSettings _documentSettings;
        private readonly ILogger<TransactionService> _logger;
        private readonly IBackgroundApiCaller _backgroundApiCaller;
        private readonly IEmailService _emailService;
        public TransactionService(ITransactionRepository transactionRepository, IRequestCache cache, IConfiguration configuration,
            IAuthenticationContext authenticationContext, IFileService fileService,
            IMapper mapper, IOptions<DocumentSettings> documentSettings, ILogger<TransactionService> logger,
            IBackgroundApiCaller backgroundApiCaller, IEmailService emailService)
        {
            _transactionRepository = transactionRepository;
            _cache = cache;
            _configuration = configuration;
            _authenticationContext = authenticationContext;
            _fileService = fileService;
            _mapper = mapper;
            // The options value is read once here; UserFilePath from it is the root of every
            // attachment folder this class builds.
            _documentSettings = documentSettings.Value;
            _logger = logger;
            _backgroundApiCaller = backgroundApiCaller;
            _emailService = emailService;
        }
        public async Task<DataTable> GetDocNo(int docType, int transid, int bE, int type)
        {
            return await _transactionRepository.GetDocNo(docType, transid, bE, type);
        }
        public async Task<object> GetTransactionSummary(SummaryRequest summaryRequest)
        {
            // Convert.ToInt32 on a missing setting (null) gives 0, and a non-numeric value throws
            // FormatException before any cache access.
            var cacheSlidingExpiration = Convert.ToInt32(_configuration.GetSection("CacheSlidingExpirationMinutes").Value);
            // The cache key holds everything the list depends on: DocType, Be, Type and the caller,
            // whom the summary procedures filter by.
            var key = $"{CacheKeys.TransactionList}{summaryRequest.DocType}_{summaryRequest.Be}_{summaryRequest.Type}_{await _authenticationContext.GetUserId()}";

            // Clearing the key first makes the following GetOrExecute run the repository query
            // again, not reuse an earlier list.
            if (summaryRequest.RefreshFlag)
            {
                _cache.ClearCache(key);
            }
            // The repository receives no paging or search values, so it fetches the whole summary,
            // and PageNumber, PageSize and Search go only to the cache call.
            return await _cache.GetOrExecute(key, async () =>
            {
                return await _transactionRepository.GetTransactionSummary(summaryRequest.DocType, summaryRequest.Be, summaryRequest.Type);
            }, summaryRequest.PageNumber, summaryRequest.PageSize, cacheSlidingExpiration, "", summaryRequest.Search);
        }
        public async Task<DataSet> GetTransactionDetails(int id, DocType docType, int be, int? revision)
        {
            return await _transactionRepository.GetTransactionDetails(id, docType, be, revision);
        }
        public async Task<DataTable> GetTransactionList(TransactionListRequest request)
        {
            return await _transactionRepository.GetTransactionList(request);
        }
        public async Task<RepositoryResponse> DeleteTransaction(DeleteTransactionRequest request)
        {
            try
            {
                RepositoryResponse response = await _transactionRepository.DeleteTransaction(request);
                // A background delete is triggered only when the repository reports a positive
                // OutputId, the setting is true (GetValue<bool> gives false when the key is
                // missing), and the document is a PR.
                if (response.OutputId > 0 && _configuration.GetValue<bool>("FocusPosting:PostToFocus") && request.DocType == DocType.PR)
                {

                    // One trigger is made per entry in IdCollection, each with the current token,
                    // after the repository delete has already completed.
                    foreach (var id in request.IdCollection)
                    {
                        var token = _authenticationContext.GetToken();
                        _backgroundApiCaller.TriggerDeleteInFocus(id.Id, (int)request.DocType, request.BE, token);
                    }
                }
                return response;
            }
            catch (Exception ex)
            {
                // The full exception text is logged and then rethrown with a bare throw, so
                // callers still get the original exception and stack trace.
                _logger.LogError($"Error occured:{ex}");
                throw;
            }
        }
        public async Task<DataTable> GetDocList(DocListRequest request)
        {
            return await _transactionRepository.GetDocList(request);
        }
        public async Task<MultiFileUploadResults> UploadTransactionAttachments(TransactionAttachmentRequest request)
        {
            var fileFolder = _documentSettings.UserFilePath;
            var database = await _authenticationContext.GetDatabase();
            // For example, UserFilePath "files", database "Db1" and DocType PR combine to
            // "files/Db1/PR" (with the platform's separator).
            var folder = Path.Combine(fileFolder, database, $"{request.DocType}");

            // With no attachments, uploadResults is empty, and the checks below answer that
            // uploading failed.
            var uploadResults = request.AttachmentsRequest.Count == 0 ? [] : await _fileService.UploadTransactionAttachments(request.AttachmentsRequest, folder);

            // Check if all failed
            if (IsFullyFailed(uploadResults))
            {
                // When every result is an error, the repository is never called and the mapped
                // failure details are returned as an overall error.
                return new MultiFileUploadResults()
                {
                    ErrorType = ErrorType.Error,
                    Message = "Uploading File(s) Failed",
                    Result = _mapper.Map<List<MultiFileUploadDetails>>(uploadResults)
                };
            }

            var fileUploadDetails = new List<MultiFileUploadDetails>();

            // Check if some files uploaded
            var isPartiallyUploaded = IsPartiallyUploaded(uploadResults);
            // Here at least one file failed but not all, since the all-failed case returned above;
            // the failures are added first so they come before the repository's result.
            if (isPartiallyUploaded)
            {
                // Add models manually
                fileUploadDetails.AddRange(_mapper.Map<List<MultiFileUploadDetails>>(
                                               uploadResults.Where(x => x.ErrorType == ErrorType.Error)));
            }

            // Only results carrying Data are sent to the repository; for example, with three files
            // and one failure, two rows are recorded.
            var successUploads = _mapper.Map<List<AttachmentTableType>>(uploadResults.Where(x => x.Data != null));
            var filesUpdateProcedure = await _transactionRepository.UpdateTransactionAttachments(request, successUploads);

            // The update procedure's own outcome is always the last entry in the list.
            fileUploadDetails.Add(_mapper.Map<MultiFileUploadDetails>(filesUpdateProcedure));

            // A partial upload with a successful update becomes PartiallySuccessful; otherwise the
            // procedure's ErrorType stands, and Result is null unless it succeeded, which also
            // drops the failure details.
            return new MultiFileUploadResults()
            {
                ErrorType = isPartiallyUploaded && filesUpdateProcedure.ErrorType == ErrorType.Success ? ErrorType.PartiallySuccessful : filesUpdateProcedure.ErrorType,
                Message = PopulateMessage(isPartiallyUploaded, filesUpdateProcedure.ErrorType, filesUpdateProcedure.OutputMessage),
                Result = filesUpdateProcedure.ErrorType == ErrorType.Success ? fileUploadDetails : null
            };
        }
        public async Task<RepositoryResponse> DeleteTransactionAttachments(DeleteTransactionAttachments deleteRequest)
        {
            var response = await _transactionRepository.DeleteTransactionAttachments(deleteRequest);

            // The record is removed in the repository first; the file on disk is deleted only
            // after that succeeds, the name is non-empty and the document is not a Quotation.
            if (response.ErrorType == ErrorType.Success && !string.IsNullOrEmpty(deleteRequest.FileName)
                && deleteRequest.DocType != DocType.Quotation)
            {
                var fileFolder = _documentSettings.UserFilePath;
                var database = await _authenticationContext.GetDatabase();
                var folder = Path.Combine(fileFolder, database, $"{deleteRequest.DocType}");

                // A name that resolves outside the folder is skipped without error, and the
                // repository's success response is still returned.
                if (IsWithinFolder(folder, deleteRequest.FileName))
                {
                    await _fileService.DeleteFile(folder, deleteRequest.FileName);
                }
            }

            return response;
        }
        //*******************Purchase Request Upsert*******************//

        public async Task<RepositoryResponse> UpsertPurchaseRequest(PurchaseRequest request)
        {
            var response = await _transactionRepository.UpsertPurchaseRequest(request);

            // With no Data, there is nothing to email and the repository response goes back
            // unchanged.
            if (response.Data is null)
            {
                return response;
            }
            // When EmailContent reports the mail as sent, the repository response is returned;
            // otherwise its own response replaces it, even though the repository call has already
            // completed.
            var (emailResponse, IsEmailSent) = await _emailService.EmailContent(response);
            return IsEmailSent ? response : emailResponse;
        }

        public async Task<RepositoryResponse> UpsertQuotation(QuotationRequest request)
        {
            try
            {
                // Unlike the PR upsert, this path logs and rethrows any exception, whether it
                // comes from the repository or from the email step.
                var response = await _transactionRepository.UpsertQuotation(request);

                if (response.Data is null)
                {
                    return response;
                }
                var (emailResponse, IsEmailSent) = await _emailService.EmailContent(response);
                return IsEmailSent ? response : emailResponse;
            }
            catch (Exception ex)
            {
                _logger.LogError($"Error occured:{ex}");
                throw;
            }

        }
        public async Task<RepositoryResponse> AuthorizeQuotation(QuotationAuthorizeRequest request)
        {
            var result = await _transactionRepository.AuthorizeQuotation(request);

            // Same email step as the upserts: skipped when Data is null, and its response is
            // returned when sending fails.
            if (result.Data is null)
            {
                return result;
            }
            var (emailResponse, IsEmailSent) = await _emailService.EmailContent(result);
            return IsEmailSent ? result : emailResponse;

        }
        public async Task<RepositoryResponse> NegotiateQuotation(QuotationNegotiationRequest request)
        {
            // Negotiation follows the same repository-then-email order as authorization.
            var result = await _transactionRepository.NegotiateQuotation(request);

            if (result.Data is null)
            {
                return result;
            }
            var (emailResponse, IsEmailSent) = await _emailService.EmailContent(result);
            return IsEmailSent ? result : emailResponse;
        }
        public async Task<string> GetQuotationAnalysis(int headerId_PR, int be)
        {
            return await _transactionRepository.GetQuotationAnalysis(headerId_PR, be);
        }
        public async Task<RepositoryResponse> UpdateWinningQuotation(int be, List<IdQuantityTableType> idCollection)
        {
            // Winning quotations are updated in one repository call for the whole idCollection,
            // followed by at most one email step.
            var result = await _transactionRepository.UpdateWinningQuotation(be, idCollection);
            if (result.Data is null)
            {
                return result;
            }
            var (emailResponse, IsEmailSent) = await _emailService.EmailContent(result);
            return IsEmailSent ? result : emailResponse;
        }

        /// <summary>
        /// Resolves both paths to absolute form and checks that the file lies strictly inside the
        /// folder.
        /// </summary>
        private static bool IsWithinFolder(string folder, string fileName)
        {
            var baseFolder = Path.GetFullPath(folder);
            // The trailing separator keeps a sibling such as "PR2/x" from matching the prefix
            // "PR".
            if (!Path.EndsInDirectorySeparator(baseFolder))
            {
                baseFolder += Path.DirectorySeparatorChar;
            }
            // Path.Combine returns a rooted fileName unchanged, and ".." segments are resolved, so
            // "../x.pdf" under "Db1/PR/" becomes "Db1/x.pdf" and fails the prefix check.
            var fullPath = Path.GetFullPath(Path.Combine(baseFolder, fileName));
            // The comparison is ordinal and case-sensitive, and a name such as "." that resolves
            // to the folder itself fails the length check.
            return fullPath.StartsWith(baseFolder, StringComparison.Ordinal) && fullPath.Length > baseFolder.Length;
        }

        /// <summary>
        /// All returns true for an empty sequence, which is why an upload with no attachments
        /// counts as fully failed.
        /// </summary>
        private static bool IsFullyFailed(IEnumerable<MultiFileUploadResponse> uploadFileResult) => uploadFileResult.All(x => x.ErrorType == ErrorType.Error);

        /// <summary>
        /// Any single error makes this true; callers rely on the all-failed case having been
        /// handled before this check.
        /// </summary>
        private static bool IsPartiallyUploaded(IEnumerable<MultiFileUploadResponse> uploadFileResult) => uploadFileResult.Any(x => x.ErrorType == ErrorType.Error);

        /// <summary>
        /// The fixed text replaces the procedure's message only in the partial-success case; every
        /// other outcome keeps OutputMessage.
        /// </summary>
        private static string PopulateMessage(bool isPartiallyUploaded, ErrorType errorType, string outputMessage) =>
            (isPartiallyUploaded && errorType == ErrorType.Success) ? "Some files Updated." : outputMessage;
        public async Task<object> GetQuotationHistory(QuotationHistoryRequest summaryRequest)
        {
            var cacheSlidingExpiration = Convert.ToInt32(_configuration.GetSection("CacheSlidingExpirationMinutes").Value);
            // Each quotation, business entity and caller keeps its own cached history.
            var key = $"{CacheKeys.TransactionList}{DocType.QuotationHS}_{summaryRequest.Id}_{summaryRequest.Be}_{await _authenticationContext.GetUserId()}";

            if (summaryRequest.RefreshFlag)
            {
                _cache.ClearCache(key);
            }
            return await _cache.GetOrExecute(key, async () =>
            {
                return await _transactionRepository.GetQuotationHistory(summaryRequest.Id, summaryRequest.Be);
            }, summaryRequest.PageNumber, summaryRequest.PageSize, cacheSlidingExpiration, "", summaryRequest.Search);
        }
        public async Task<DataTable> GetNegotiationRemarks(DocType docType, int transid, int bE, DateTime? date)
        {
            return await _transactionRepository.GetNegotiationRemarks(docType, transid, bE, date);
        }
        public async Task<RepositoryResponse> ProccessPurchaseOrder(ProccessPORequest request)
        {
            var response = await _transactionRepository.ProccessPurchaseOrder(request);
            // Posting is awaited here, unlike the PR delete, and runs only when Type is 4,
            // OutputId is positive and the setting is true.
            if (request.Type == 4 && response.OutputId > 0 && _configuration.GetValue<bool>("FocusPosting:PostToFocus"))
            {
                var token = _authenticationContext.GetToken();
                var (result, message) = await _backgroundApiCaller.TriggerFocusPostingForResponse(response.OutputId, (int)DocType.PO, request.BE, token);
                // Any result other than "Success" returns PartiallySuccessful with the posting
                // message and null Data, so the email step is skipped even though the order was
                // processed.
                if (result != "Success")
                {
                    return new RepositoryResponse { OutputMessage = message, Data = null, ErrorType = ErrorType.PartiallySuccessful, OutputId = response.OutputId };
                }
            }
            // When posting succeeded or did not run, the usual email step follows.
            if (response.Data is null)
            {
                return response;
            }
            var (emailResponse, IsEmailSent) = await _emailService.EmailContent(response);
            return IsEmailSent ? response : emailResponse;
        }
        public async Task<RepositoryResponse> UpdatePurchaseOrder(PurchaseOrderRequest request)
        {
            // The updated order goes through the same email step, with no posting.
            var response = await _transactionRepository.UpdatePurchaseOrder(request);
            if (response.Data is null)
            {
                return response;
            }
            var (emailResponse, IsEmailSent) = await _emailService.EmailContent(response);
            return IsEmailSent ? response : emailResponse;
        }
        public async Task<RepositoryResponse> AmendmentPurchaseOrder(POAmendmentRequest request)
        {
            var response = await _transactionRepository.AmendmentPurchaseOrder(request);
            return response;  // Return response directly, no Focus posting
        }
        public async Task<RepositoryResponse> UpdatePurchaseInvoice(PurchaseInvoiceRequest request)
        {
            // Invoice updates follow the repository-then-email pattern without exception logging.
            var result = await _transactionRepository.UpdatePurchaseInvoice(request);
            if (result.Data is null)
            {
                return result;
            }
            var (emailResponse, IsEmailSent) = await _emailService.EmailContent(result);
            return IsEmailSent ? result : emailResponse;

        }
        public async Task<RepositoryResponse> InvoiceRequest(InvoiceRequest request)
        {
            // Invoice requests follow that same pattern.
            var result = await _transactionRepository.InvoiceRequest(request);
            if (result.Data is null)
            {
                return result;
            }
            var (emailResponse, IsEmailSent) = await _emailService.EmailContent(result);
            return IsEmailSent ? result : emailResponse;
        }
    }
}
