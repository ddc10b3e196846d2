/*
 * Service contract that builds Excel and PDF documents, returned as strings, and imports or
 * extracts uploaded Excel files for each document kind.
 */
using System.Data;
using System.Threading.Tasks;
using Ixtenex.Quantum.Api.Enums;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.Models;

namespace Ixtenex.Quantum.Api.Services;

public interface IDocumentService
{
    Task<string> GenerateExcel(int headerId, int be, DocType docType);
    Task<RepositoryResponse> ImportExcel(FileUploadInfo excelFile, DocType docType);
    Task<DataTable> ExtractExcel(FileUploadInfo excelFile, DocType docType, string rfqNo);
    Task<string> GeneratePdf(int id, int be, DocType docType);
}
