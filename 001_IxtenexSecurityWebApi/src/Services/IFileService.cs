/*
 * File contract: upload one file or many files as bytes keyed by name, and download by id as a
 * FileStreamResult for MVC responses.
 */
using Microsoft.AspNetCore.Mvc;

namespace Ixtenex.Security.WebApi.Services
{
    public interface IFileService
    {
        Task<bool> UploadFile(string fileName, byte[] fileContent);

        Task<FileStreamResult> DownloadFileById(int Id);

        Task<bool> UploadFiles(Dictionary<string, byte[]> files);

        Task<FileStreamResult> DownloadFilesById(int Id);

    }
}
