using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.Enums;
using Microsoft.AspNetCore.Http;

namespace Ixtenex.Service.Common.Models
{
    public class FileUploadInfo
    {
        public IFormFile FileContent { get; set; } = null!;
    }

    public class UploadFile
    {
        public FieldType FieldType { get; set; }
        public IFormFile FileContent { get; set; } = null!;
    }

    public class MultiTransactionAttachment
    {
        public int TransDtId { get; set; }
        public int Type { get; set; }
        public int SlNo { get; set; }
        public IFormFile FileContent { get; set; } = null!;
    }

    /// <summary>
    /// One stored file: ErrorType Success or Failed, Data the stored file name.
    /// </summary>
    public class FileUploadResponse : ProcedureResponse
    {
        public FieldType FieldType { get; set; }
    }

    public class MultiFileUploadResponse : ProcedureResponse
    {
        public int SlNo { get; set; }
    }

    /// <summary>
    /// One stored attachment; Data is the stored file name, null when the copy failed.
    /// </summary>
    public class TransactionUploadResponse : MultiFileUploadResponse
    {
        public int TransDtId { get; set; }
        public int Type { get; set; }
    }

    public class MultiFileUploadDetails
    {
        public string? SlNo { get; set; }
        public int OutputId { get; set; }
        public string? OutputMessage { get; set; }
    }

    public class MultiFileUploadResults
    {
        public ErrorType ErrorType { get; set; }
        public string? Message { get; set; }
        public List<MultiFileUploadDetails>? Result { get; set; }
    }

    public interface IApiSettings
    {
        IEnumerable<string> AllowedFileExtensions { get; }
    }

    /// <summary>
    /// Bound from the configuration section ApiSettings; extensions keep their leading dot.
    /// </summary>
    public class ApiSettings : IApiSettings
    {
        public string[] AllowedFileExtensions { get; set; } = [];

        IEnumerable<string> IApiSettings.AllowedFileExtensions => AllowedFileExtensions;
    }
}
