/*
 * Data-access contract behind Excel and PDF document work, with every member keyed by document
 * kind.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Ixtenex.Quantum.Api.Enums;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Service.Common.ApiResponse;

namespace Ixtenex.Quantum.Api.Repositories;

public interface IDocumentRepository
{
    Task<DataSet> GetExcelDetails(int headerId, int be, DocType docType);
    Task<IEnumerable<ExcelFieldMap>> GetImportFields(DocType docType);
    /// <summary>
    /// Each import member takes the document kind, which selects the kind whose import data it acts
    /// on. The contract itself enforces no order of calls.
    /// </summary>
    Task<bool> ClearImportTable(DocType docType);
    Task BulkInsertData(DataTable dataTable, DocType docType, bool isHeader);
    Task<RepositoryResponse> ImportExcel(DocType docType, string excelName);
    Task<DataTable> GetExcelBodyData(DocType docType);
    Task<DataSet> GetPdfDetails(int id, int be, DocType docType);
}
