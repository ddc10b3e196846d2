/*
 * Saves uploaded form files to a folder on disk and reports each outcome in a response object.
 * Each upload method builds its response first, copying any per-file request fields into it. It
 * then hands the response to Store, which fills Data, ErrorType and the messages in place and
 * returns whether the copy worked. Files in a list are stored one after another. A failure is
 * caught, logged and recorded in that file's response without stopping the rest.
 */
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.Enums;
using Ixtenex.Service.Common.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Ixtenex.Service.Common.CommonService
{
    /// <summary>
    /// Stores uploads on disk in the folder given (created when missing), each under a new unique
    /// name that keeps the original name and extension. Every result carries ErrorType Success or
    /// Failed, and the stored name as Data.
    /// </summary>
    public interface IFileService
    {
        /// <summary>Data is the stored name even when the copy failed.</summary>
        Task<RepositoryResponse> UploadFile(FileUploadInfo file, string folder);
        Task<List<FileUploadResponse>> UploadFiles(List<UploadFile> files, string folder);
        /// <summary>Data is null for a file whose copy failed.</summary>
        Task<List<TransactionUploadResponse>> UploadTransactionAttachments(List<MultiTransactionAttachment> files, string folder);
        Task DeleteFile(string folder, string fileName);
    }

    public class FileService : IFileService
    {
        private readonly ILogger<FileService> _logger;

        public FileService(ILogger<FileService> logger)
        {
            _logger = logger;
        }

        public async Task<RepositoryResponse> UploadFile(FileUploadInfo file, string folder)
        {
            var response = new RepositoryResponse();
            // Store's bool result is not used here, so the caller reads the outcome from
            // response.ErrorType.
            await Store(file.FileContent, folder, response);
            return response;
        }

        public async Task<List<FileUploadResponse>> UploadFiles(List<UploadFile> files, string folder)
        {
            var responses = new List<FileUploadResponse>();
            foreach (var file in files)
            {
                // FieldType is copied before storing, so every response can be matched to its
                // request item, including on failure.
                var response = new FileUploadResponse { FieldType = file.FieldType };
                await Store(file.FileContent, folder, response);
                responses.Add(response);
            }
            return responses;
        }

        public async Task<List<TransactionUploadResponse>> UploadTransactionAttachments(List<MultiTransactionAttachment> files, string folder)
        {
            var responses = new List<TransactionUploadResponse>();
            foreach (var file in files)
            {
                // SlNo, TransDtId and Type are copied from the request so each stored name can be
                // tied back to its transaction row.
                var response = new TransactionUploadResponse { SlNo = file.SlNo, TransDtId = file.TransDtId, Type = file.Type };
                // Store sets Data before it copies anything, so a failed attachment would still
                // carry a name unless it is cleared here.
                if (!await Store(file.FileContent, folder, response))
                    response.Data = null;
                responses.Add(response);
            }
            return responses;
        }

        public Task DeleteFile(string folder, string fileName)
        {
            var path = Path.Combine(folder, fileName);
            // A missing file is not an error; the call then does nothing.
            if (File.Exists(path))
                File.Delete(path);
            return Task.CompletedTask;
        }

        private async Task<bool> Store(IFormFile? file, string folder, RepositoryResponse response)
        {
            // Only the last segment of the client-supplied name is kept, so "docs/photo.jpg"
            // becomes "photo.jpg". A null file gives an empty name.
            var name = Path.GetFileName(file?.FileName ?? string.Empty);
            // For "photo.jpg" this gives "photo_", then 32 hex digits, then ".jpg". An empty name
            // gives "_" followed by the digits.
            var storedName = $"{Path.GetFileNameWithoutExtension(name)}_{Guid.NewGuid():N}{Path.GetExtension(name)}";
            // This is assigned before the try, so the name is in the response on the failure path
            // too.
            response.Data = storedName;
            try
            {
                // A null or zero-byte file is routed through the catch block, so it gets the same
                // Failed result and log entry as an I/O error.
                if (file == null || file.Length == 0)
                    throw new InvalidOperationException("The file is empty.");
                Directory.CreateDirectory(folder);
                // CreateNew throws rather than overwrite when a file of that name already exists.
                await using var stream = new FileStream(Path.Combine(folder, storedName), FileMode.CreateNew);
                await file.CopyToAsync(stream);
                response.ErrorType = ErrorType.Success;
                // OutputId is set only on success, so a failed store leaves it at its previous
                // value.
                response.OutputId = 1;
                response.OutputMessage = $"{name} uploaded.";
                return true;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not the stack trace.
                _logger.LogError("Storing {FileName} in {Folder} failed: {Message}", name, folder, ex.Message);
                response.ErrorType = ErrorType.Failed;
                response.OutputMessage = $"{name} upload failed: {ex.Message}";
                return false;
            }
        }
    }
}
