/*
 * Builds RFQ and PO spreadsheets and PDFs from repository data sets, and reads filled-in
 * spreadsheets back into import tables. For an Excel export, GenerateExcel fetches a three-table
 * DataSet, and GetPlaceholders turns the first rows of the header and footer tables into
 * <<Column>> keys. The private overload then substitutes those keys into a copy of the template
 * and passes the body table to SetRFQValues or SetPOValues, which write the item rows, the totals
 * and the sheet protection. The import paths copy the upload into memory, archive it through the
 * file service, and map sheet columns to table columns using repository field mappings. They then
 * clear the import table and bulk-insert into it before a final repository call. PDFs are rendered
 * from an RDL template with one report data source per DataSet table, and generated files are
 * written under DocumentPath while callers get the matching path under GetDocumentPath.
 */
using System.Linq.Expressions;
using Microsoft.Extensions.Options;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Ixtenex.Quantum.Api.Enums;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Repositories;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.CommonService;
using Ixtenex.Service.Common.Enums;
using System.Text.Json;
using System.Data;
using Microsoft.Reporting.NETCore;
using Ixtenex.Service.Common.Models;

namespace Ixtenex.Quantum.Api.Services;

public class DocumentService : IDocumentService
{
    private readonly ILogger<DocumentService> _logger;
    private readonly IDocumentRepository _documentRepository;
    /// <summary>
    /// Supplies four roots used below: ResourcePath for the .xlsx and .rdl templates, DocumentPath
    /// where generated files are written, GetDocumentPath used to build the returned path, and
    /// UserFilePath where uploaded spreadsheets are archived.
    /// </summary>
    private readonly DocumentSettings _documentSettings;
    /// <summary>
    /// Gives the per-request database name, which becomes a subfolder under each root, and the user
    /// and channel ids used in imports and PDF parameters.
    /// </summary>
    private readonly IAuthenticationContext _authenticationContext;
    private readonly IFileService _fileService;
    

    public DocumentService (ILogger<DocumentService> logger,IDocumentRepository documentRepository, IOptions<DocumentSettings> documentSettings, IAuthenticationContext authenticationContext,
            IFileService fileService)
    {
        _logger = logger;
        _documentRepository = documentRepository;
        _documentSettings = documentSettings.Value;
        _authenticationContext = authenticationContext;
        _fileService = fileService;
    }
    
    /// <summary>
    /// Public export entry. The repository DataSet for the header id, be and document type goes
    /// through GetPlaceholders and then into the template fill. The returned string is the path
    /// under GetDocumentPath, not the path the file was saved to.
    /// </summary>
    public async Task<string> GenerateExcel(int headerId,int be,DocType docType)
    {
        var excelDetails = await _documentRepository.GetExcelDetails(headerId, be, docType);
        var  (replacements,bodyData) = await GetPlaceholders(excelDetails);
        return await GenerateExcel(replacements, bodyData,docType);
    }
    
    /// <summary>
    /// Expects table 0 to be the header, table 1 the item rows and table 2 the footer; any further
    /// tables are ignored. Header and footer feed one dictionary, so a footer column with the same
    /// name as a header column overwrites the header value. Failures are logged and rethrown
    /// unchanged.
    /// </summary>
    private async Task<(Dictionary<string, string> replacements, DataTable bodyData)> GetPlaceholders(DataSet excelDetails)
    {
        try{
            // Fewer than three tables, or an empty header, is rejected before anything is read. An
            // empty footer is allowed because ExtractPlaceHolderData skips tables with no rows.
            if (excelDetails.Tables.Count < 3 || excelDetails.Tables[0].Rows.Count == 0)
            {
                throw new Exception("Data Missing for excel exporting.");
            }

            var placeholderData = new Dictionary<string, string>();
            var headerData = excelDetails.Tables[0];
            ExtractPlaceHolderData(headerData, placeholderData);
            
            var bodyData = excelDetails.Tables[1];
            // An empty body would make endRow one less than the first item row in SetRFQValues and
            // SetPOValues, so it is rejected here.
            if (bodyData.Rows.Count == 0)
            {
                throw new Exception("Body data is missing for excel exporting.");
            }

            var footerDetails = excelDetails.Tables[2]; // Get footer
            ExtractPlaceHolderData(footerDetails, placeholderData);
                

            return (placeholderData, bodyData);
        }
        catch (Exception ex)
        {
            _logger.LogError($"Generating Placeholder Failed {ex}");
            throw;
        }
       
    }
    
    /// <summary>
    /// Reads only the first row and turns each column into a key of the form
    /// &lt;&lt;ColumnName&gt;&gt;. For a column Website with value abc, the entry is
    /// &lt;&lt;Website&gt;&gt; -&gt; abc. A null table or a table without rows adds nothing, and a
    /// DBNull value becomes an empty string. The dictionary compares keys case-sensitively, so
    /// later lookups such as &lt;&lt;taxRate&gt;&gt; must match the column name exactly.
    /// </summary>
    private static void ExtractPlaceHolderData(DataTable? headerData, Dictionary<string, string> placeholderData)
    {
        if (headerData?.Rows.Count > 0)
        {
            var row = headerData.Rows[0];
            foreach (DataColumn column in headerData.Columns)
            {
                var columnName = column.ColumnName;
                var value = row[columnName]?.ToString() ?? "";
                var placeholder = "<<" + columnName + ">>";

                placeholderData[placeholder] = value;
            }
        }
    }

    /// <summary>
    /// Opens the template named after the enum, e.g. DocType.RFQ reads RFQ.xlsx from ResourcePath,
    /// and works only on its first worksheet. The result is saved as a new file, so the template
    /// itself is not overwritten.
    /// </summary>
    private async Task<string> GenerateExcel(Dictionary<string, string> replacements, DataTable bodyData,DocType template)
    {
        try
        {
            var resourcePath = Path.Combine(_documentSettings.ResourcePath, $"{template}.xlsx");
            
            if (!File.Exists(resourcePath))
            {
                throw new FileNotFoundException($"{template} Template not found", resourcePath);
            }
            
            using var package = new ExcelPackage(new FileInfo(resourcePath));
            var worksheet = package.Workbook.Worksheets[0];

            // This is a plain text substitution on every string cell of the first sheet. A cell
            // can hold several placeholders; each Replace continues from the previous one's text.
            foreach (var cell in worksheet.Cells)
            {
                // Only cells whose value is a string are scanned; all other cells keep their
                // template content.
                if (cell.Value is not string cellValue) continue;
                // The Where predicate captures cellValue and is evaluated lazily, so each later
                // key is tested against text that earlier replacements in this cell have already
                // changed.
                foreach (var keyValue in replacements.Where(keyValue => cellValue.Contains(keyValue.Key)))
                {
                    cell.Value = cellValue = cellValue.Replace(keyValue.Key, keyValue.Value);
                }
            }

            // Only RFQ and PO have layout code. Any other DocType throws here, after the template
            // has been loaded and placeholders replaced, and nothing is saved.
            switch(template)
            {
                case DocType.RFQ:
                    SetRFQValues(worksheet, replacements, bodyData);
                    break;
                case DocType.PO:
                    SetPOValues(worksheet, replacements, bodyData);
                    break;
                default:
                    throw new InvalidOperationException($"Unsupported template: {template} for excel export.");
            }

            var database = await _authenticationContext.GetDatabase();
            
            // The name combines the DocType, a UTC timestamp to the second and a 32-character hex
            // GUID, so two exports in the same second still get distinct files.
            var fileName = $"{template}_{DateTime.UtcNow:yyyyMMddHHmmss}_{Guid.NewGuid():N}.xlsx";
            
            var directoryPath = Path.Combine(_documentSettings.DocumentPath, database);
            // Creates the per-database folder on first use and does nothing when it already
            // exists.
            Directory.CreateDirectory(directoryPath);
            package.SaveAs(new FileInfo(Path.Combine(directoryPath, fileName)));
            
            // The file is saved under DocumentPath, but the returned path uses GetDocumentPath
            // with the same database and file name.
            return Path.Combine(_documentSettings.GetDocumentPath,database, fileName);
        }
        catch (Exception ex)
        {
            _logger.LogError($"Generating Excel Failed {ex}");
            throw;
        }
      
    }
    
    /// <summary>
    /// Writes four label/value rows starting at startRow. The label goes in column A, the matching
    /// placeholder value goes in column C, and a thin black bottom border is drawn across C:D. A
    /// missing placeholder writes an empty string. startRow is a copy, so the caller's row number
    /// is unchanged.
    /// </summary>
    private static void WriteManualReplacements(ExcelWorksheet worksheet, int startRow,Dictionary<string, string> replacements)
    {
        var manualReplacements = new List<(string Label, string Placeholder)>
        {
            ("Company Address:", "<<Address>>"),
            ("Phone No:", "<<Telephone>>"),
            ("Email Address:", "<<Email>>"),
            ("Website:", "<<Website>>")
        };

        foreach (var (label, placeholder) in manualReplacements)
        {
            worksheet.Cells[startRow, 1].Value = label;
            worksheet.Cells[startRow, 3].Value = replacements.GetValueOrDefault(placeholder) ?? "";
            
            using (var range = worksheet.Cells[startRow, 3, startRow, 4])
            {
                range.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
                range.Style.Border.Bottom.Color.SetColor(System.Drawing.Color.Black);
            }
            startRow++;
        }
    }
    
    /// <summary>
    /// Lays out the RFQ sheet. Body row i goes to worksheet row 3 + i across columns A to S, and a
    /// six-row summary block starts right below the last item. With two body rows, items fill rows
    /// 3 and 4, endRow is 4, and the summary occupies rows 5 to 10.
    /// </summary>
    private static void SetRFQValues(ExcelWorksheet worksheet,Dictionary<string, string> replacements,DataTable bodyData)
    {
        const int itemStartRow = 3;
        for (var row = 0; row < bodyData.Rows.Count; row++)
        {
            var bodyrow = bodyData.Rows[row];
            var excelRow = itemStartRow + row;
            worksheet.Cells[excelRow, 1].Value = bodyrow["No"];
            worksheet.Cells[excelRow, 2].Value = bodyrow["Item"];
            worksheet.Cells[excelRow, 3].Value = bodyrow["PartNo"];
            worksheet.Cells[excelRow, 4].Value = bodyrow["Description"];
            worksheet.Cells[excelRow, 5].Value = bodyrow["Manufacturer"];
            worksheet.Cells[excelRow, 6].Value = bodyrow["Model"];
            worksheet.Cells[excelRow, 7].Value = bodyrow["Type"];
            worksheet.Cells[excelRow, 8].Value = bodyrow["UOM"];
            // Convert.ToDecimal stores the quantity as a number so the line formulas can multiply
            // it. A DBNull or non-numeric value throws and aborts the export.
            worksheet.Cells[excelRow, 9].Value = Convert.ToDecimal(bodyrow["ReqQty"]);
            worksheet.Cells[excelRow, 10].Value = Convert.ToDecimal(bodyrow["ReqQty"]);
            // Columns K to O and R start empty. K, M, N and R are unlocked for entry below, while
            // L and O receive formulas.
            worksheet.Cells[excelRow, 11].Value = "";
            worksheet.Cells[excelRow, 12].Value = "";
            worksheet.Cells[excelRow, 13].Value = "";
            worksheet.Cells[excelRow, 14].Value = "";
            worksheet.Cells[excelRow, 15].Value = "";
            worksheet.Cells[excelRow, 16].Value = bodyrow["Attachment"];
            worksheet.Cells[excelRow, 17].Value = bodyrow["Comments"];
            worksheet.Cells[excelRow, 18].Value = "";
            worksheet.Cells[excelRow, 19].Value = bodyrow["DeliveryDate"];
        }
        // Every cell is locked first; only the ranges passed to UnlockColumns become editable once
        // protection is switched on.
        worksheet.Cells.Style.Locked = true;
        var endRow = itemStartRow + bodyData.Rows.Count - 1;
        // Columns J, K, M, N and R of the item rows are the editable cells, shaded yellow by
        // UnlockColumns.
        int[] totalColumns = { 10, 11, 13, 14,18 };
        
        UnlockColumns(worksheet, totalColumns, itemStartRow, endRow);
        ResetCustomHeight(worksheet, itemStartRow, endRow, 1, 19);
        // With protection on and locked cells unselectable, a user can click only into the yellow
        // item cells.
        worksheet.Protection.IsProtected = true;
        worksheet.Protection.AllowSelectLockedCells = false;
        worksheet.Protection.AllowSelectUnlockedCells = true;
        
        for (var row = itemStartRow; row <= endRow; row++)
        {
            // L is the line amount J times K, falling back to 0 when the product errors. For J = 4
            // and K = 25, L is 100.
            worksheet.Cells[row, 12].Formula = $"IFERROR(J{row}*K{row},0)";
            worksheet.Cells[row, 12].Style.Numberformat.Format = "#,##0.00";
            // O is L less a percentage deduction taken from M and a flat deduction taken from N,
            // each treated as absent when 0 or blank. For L = 200, M = 10 and N = 5, O = 200 - 20
            // - 5 = 175. With M and N both blank, O equals L.
            worksheet.Cells[row, 15].Formula = $"IF(AND(OR(M{row}=0,M{row}=\"\"),OR(N{row}=0,N{row}=\"\")),L{row},L{row} - IF(OR(M{row}=0,M{row}=\"\"),0,L{row}*M{row}/100) - IF(OR(N{row}=0,N{row}=\"\"),0,N{row}))";
            worksheet.Cells[row, 15].Style.Numberformat.Format = "#,##0.00";
        }
        var totalRow = endRow + 1;
        worksheet.Cells[totalRow, 11].Value = "Gross Value";
        // Gross Value sums the line amounts in L, while Net Total in column O sums the adjusted
        // amounts over the same item rows.
        worksheet.Cells[totalRow, 12].Formula = $"SUM(L{itemStartRow}:L{endRow})";
        worksheet.Cells[totalRow, 12].Style.Numberformat.Format = "#,##0.00";
        worksheet.Cells[totalRow, 12].Style.Font.Bold = true;

        worksheet.Cells[totalRow, 14].Value = "Net Total";
        worksheet.Cells[totalRow, 15].Formula = $"SUM(O{itemStartRow}:O{endRow})";
        worksheet.Cells[totalRow, 15].Style.Numberformat.Format = "#,##0.00";
        worksheet.Cells[totalRow, 15].Style.Font.Bold = true;

        worksheet.Cells[totalRow + 1, 14].Value = "Tax Rate";
        // The rate comes from <<taxRate>> and falls back to 0 when it is missing or not parseable
        // under the current culture. The 0.00% format and the Tax formula both treat it as a
        // fraction, so 0.05 shows as 5.00% and taxes a Net Total of 1000 at 50.
        var taxRate = decimal.TryParse(replacements.GetValueOrDefault("<<taxRate>>"), out var taxRateValue) ? taxRateValue : 0;
        worksheet.Cells[totalRow + 1, 15].Value = taxRate;
        worksheet.Cells[totalRow + 1, 15].Style.Numberformat.Format = "0.00%";

        worksheet.Cells[totalRow + 2, 14].Value = "Tax";
        worksheet.Cells[totalRow + 2, 15].Formula = $"O{totalRow}*O{totalRow + 1}";
        worksheet.Cells[totalRow + 2, 15].Style.Numberformat.Format = "#,##0.00";

        worksheet.Cells[totalRow + 3, 14].Value = "Shipping & Handling";
        // This lookup uses lowercase <<shipping>>. Because the dictionary is case-sensitive, the
        // source column must be named shipping exactly, or the cell shows 0.
        var shipping= decimal.TryParse(replacements.GetValueOrDefault("<<shipping>>"), out var shippingValue) ? shippingValue : 0;
        worksheet.Cells[totalRow + 3, 15].Value = shipping;
        worksheet.Cells[totalRow + 3, 15].Style.Numberformat.Format = "#,##0.00";
        
        worksheet.Cells[totalRow + 4, 14].Value = "Other";
        var other = decimal.TryParse(replacements.GetValueOrDefault("<<Other>>"), out var otherValue) ? otherValue : 0;
        worksheet.Cells[totalRow + 4, 15].Value = other;
        worksheet.Cells[totalRow + 4, 15].Style.Numberformat.Format = "#,##0.00";
        
        worksheet.Cells[totalRow + 5, 14].Value = "Net Value";
        // Net Value adds rows totalRow, +2, +3 and +4, which leaves out the Tax Rate row. For
        // example, a Net Total of 1000, Tax of 50, shipping of 20 and other of 0 give 1070.
        worksheet.Cells[totalRow + 5, 15].Formula = $"SUM(O{totalRow},O{totalRow + 2},O{totalRow + 3},O{totalRow + 4})";
        worksheet.Cells[totalRow + 5, 15].Style.Numberformat.Format = "#,##0.00";
        worksheet.Cells[totalRow + 5, 15].Style.Font.Bold = true;

        // Right-aligns the six summary labels in column N and underlines M:O on each summary row.
        for (var row = 0; row <= 5; row++)
        {
            worksheet.Cells[totalRow + row, 14].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            var range = worksheet.Cells[totalRow + row, 13,totalRow + row,15];
            range.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
            range.Style.Border.Bottom.Color.SetColor(System.Drawing.Color.Black);
        }
    }
    
    /// <summary>
    /// Lays out the PO sheet. Items start at row 18, the summary follows the last item, and the
    /// company block from WriteManualReplacements sits two rows after Net Value. With three body
    /// rows, items fill rows 18 to 20, the summary is rows 21 to 26, and the company block runs
    /// from 28 to 31.
    /// </summary>
    private static void SetPOValues(ExcelWorksheet worksheet,Dictionary<string, string> replacements,DataTable bodyData)
    {
        const int itemStartRow = 18;
        for (var row = 0; row < bodyData.Rows.Count; row++)
        {
            var bodyrow = bodyData.Rows[row];
            var excelRow = itemStartRow + row;
            // Column A is numbered from 1 by position rather than taken from the body data.
            worksheet.Cells[excelRow, 1].Value = row + 1;
            worksheet.Cells[excelRow, 2].Value = bodyrow["Item"];
            worksheet.Cells[excelRow, 3].Value = bodyrow["PartNo"];
            worksheet.Cells[excelRow, 4].Value = bodyrow["Description"];
            worksheet.Cells[excelRow, 5].Value = bodyrow["Manufacturer"];
            worksheet.Cells[excelRow, 6].Value = bodyrow["Model"];
            worksheet.Cells[excelRow, 7].Value = bodyrow["Type"];
            worksheet.Cells[excelRow, 8].Value = bodyrow["UOM"];
            worksheet.Cells[excelRow, 9].Value = Convert.ToDecimal(bodyrow["Qty"]);
            worksheet.Cells[excelRow, 10].Value = Convert.ToDecimal(bodyrow["UnitPrice"]);
            worksheet.Cells[excelRow, 11].Value = Convert.ToDecimal(bodyrow["GrossValue"]);
        }
        // No ranges are unlocked for PO, so after protection the whole sheet is read-only, while
        // locked cells stay selectable.
        worksheet.Cells.Style.Locked = true;
        var endRow = itemStartRow + bodyData.Rows.Count - 1;
        ResetCustomHeight(worksheet, itemStartRow, endRow, 1, 11);
        worksheet.Protection.IsProtected = true;
        worksheet.Protection.AllowSelectLockedCells = true;
        var totalRow = endRow + 1;
        worksheet.Cells[totalRow, 10].Value = "Gross Value";
        // Unlike RFQ, every PO summary figure is a fixed number parsed from a placeholder
        // (<<Gross>>, <<taxRate>>, <<tax>>, <<Shipping>>, <<Other>>, <<Net>>) rather than a
        // formula. Any missing or unparseable value shows as 0.
        var gross =  decimal.TryParse(replacements.GetValueOrDefault("<<Gross>>"), out var grossValue) ? grossValue : 0;
        worksheet.Cells[totalRow, 11].Value = gross;
        worksheet.Cells[totalRow, 11].Style.Numberformat.Format = "#,##0.00";
        worksheet.Cells[totalRow, 11].Style.Font.Bold = true;

        worksheet.Cells[totalRow+1, 10].Value = "Tax Rate";
        var taxRate =  decimal.TryParse(replacements.GetValueOrDefault("<<taxRate>>"), out var taxRateValue) ? taxRateValue : 0;
        worksheet.Cells[totalRow+1, 11].Value = taxRate;
        worksheet.Cells[totalRow+1, 11].Style.Numberformat.Format = "0.00%";

        worksheet.Cells[totalRow+2, 10].Value = "Tax";
        var tax =  decimal.TryParse(replacements.GetValueOrDefault("<<tax>>"), out var taxValue) ? taxValue : 0;
        worksheet.Cells[totalRow+2, 11].Value = tax;
        worksheet.Cells[totalRow+2, 11].Style.Numberformat.Format = "#,##0.00";

        worksheet.Cells[totalRow+3, 10].Value = "Shipping & Handling";
        var shipping = decimal.TryParse(replacements.GetValueOrDefault("<<Shipping>>"), out var shippingValue) ? shippingValue : 0;
        worksheet.Cells[totalRow+3, 11].Value = shipping;
        worksheet.Cells[totalRow+3, 11].Style.Numberformat.Format = "#,##0.00";
        
        worksheet.Cells[totalRow+4, 10].Value = "Other";
        var other = decimal.TryParse(replacements.GetValueOrDefault("<<Other>>"), out var otherValue) ? otherValue : 0;
        worksheet.Cells[totalRow+4, 11].Value = other;
        worksheet.Cells[totalRow+4, 11].Style.Numberformat.Format = "#,##0.00";
        
        worksheet.Cells[totalRow+5, 10].Value = "Net Value";
        var net = decimal.TryParse(replacements.GetValueOrDefault("<<Net>>"), out var netValue) ? netValue : 0;
        worksheet.Cells[totalRow+5, 11].Value = net;
        worksheet.Cells[totalRow+5, 11].Style.Numberformat.Format = "#,##0.00";
        worksheet.Cells[totalRow+5, 11].Style.Font.Bold = true;
        for (var row = 0; row <= 5; row++)
        {
            worksheet.Cells[totalRow+row, 10].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            var range = worksheet.Cells[totalRow+row, 9,totalRow+row,11];
            range.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
            range.Style.Border.Bottom.Color.SetColor(System.Drawing.Color.Black);
        }
        
        // totalRow + 5 is the Net Value row; adding 2 leaves one blank row before the company
        // details.
        var manualReplacementStart = (totalRow+5) + 2;
        WriteManualReplacements(worksheet, manualReplacementStart,replacements);
    }
    
    /// <summary>
    /// Unlocks cells given by A1-style addresses such as B5. This takes effect only once sheet
    /// protection is turned on.
    /// </summary>
    private static void UnlockCells(ExcelWorksheet worksheet, IEnumerable<string> cellAddresses)
    {
        foreach (var address in cellAddresses)
        {
            worksheet.Cells[address].Style.Locked = false;
        }
    }
    
    /// <summary>
    /// Unlocks each listed column from startRow to endRow inclusive and fills it solid yellow,
    /// which marks the editable cells.
    /// </summary>
    private static void UnlockColumns(ExcelWorksheet worksheet, IEnumerable<int> columns, int startRow, int endRow)
    {
        foreach (var column in columns)
        {
            var range = worksheet.Cells[startRow, column, endRow, column];
            range.Style.Locked = false;
            range.Style.Fill.PatternType = ExcelFillStyle.Solid;
            range.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Yellow);
        }
    }
    
    /// <summary>
    /// For each row, clears the fixed height so the row can size to its wrapped text, enables
    /// WrapText, and draws a thin black bottom border from startColumn to endcolumn. When endRow is
    /// below startRow, nothing is changed.
    /// </summary>
    private static void ResetCustomHeight(ExcelWorksheet worksheet, int startRow, int endRow, int startColumn, int endcolumn)
    {
        for (var row = startRow; row <= endRow; row++)
        {
            worksheet.Row(row).CustomHeight = false;
            var range = worksheet.Cells[row, startColumn, row, endcolumn];
            range.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
            range.Style.Border.Bottom.Color.SetColor(System.Drawing.Color.Black);
            range.Style.WrapText = true;
        }
    }
    
    /// <summary>
    /// Reads item rows from the worksheet named after the DocType, e.g. RFQ, in the layout
    /// ReadItemRows expects, and loads them into the import table. Returns the repository's
    /// ImportExcel response, which receives the upload result's Data as a string.
    /// </summary>
    public async Task<RepositoryResponse> ImportExcel(FileUploadInfo excelFile, DocType docType)
    {
        using var stream = new MemoryStream();
        // The upload is copied into a MemoryStream and rewound so ExcelPackage reads a seekable
        // stream from its start.
        await excelFile.FileContent.CopyToAsync(stream);
        stream.Position = 0;
        using var package = new ExcelPackage(stream);
        
        var sheet = package.Workbook.Worksheets[$"{docType}"] 
                    ?? throw new InvalidOperationException($"Worksheet '{docType}' not found in the uploaded Excel file.");
        
        var rootPath = _documentSettings.UserFilePath;
        var database = await _authenticationContext.GetDatabase();
        var path = Path.Combine(rootPath, database, "ExcelImp");
        // A copy of the upload is archived under UserFilePath/database/ExcelImp. A failed upload
        // is only logged at information level, and the import continues.
        var uploadFileResult = await _fileService.UploadFile(excelFile, path);
        if (uploadFileResult.ErrorType != ErrorType.None)
        {
            _logger.LogInformation(uploadFileResult.OutputMessage ?? "");
        }
        
        // Each mapping ties a spreadsheet label (sExlCol) to a table column (sTblCol). iSection 1,
        // 2 and 3 are read by ReadHeaderFields, ReadItemRows and ReadFooterFields respectively;
        // only section 2 is used here.
        var fieldMappings = await _documentRepository.GetImportFields(docType);
        if (fieldMappings == null || !fieldMappings.Any())
        {
            throw new InvalidOperationException($"No import field mappings found for DocType '{docType}'.");
        }

        var userId = await _authenticationContext.GetUserId("");
        var itemTable = ReadItemRows(sheet, fieldMappings,userId);

        if (itemTable.Rows.Count == 0)
        {
            throw new Exception("Body data is missing for excel importing.");
        }

        // Clearing runs before the insert, so the repository step that follows works on this
        // upload's rows.
        await _documentRepository.ClearImportTable(docType);
        await _documentRepository.BulkInsertData(itemTable, docType,false);
        
        return await _documentRepository.ImportExcel(docType,uploadFileResult.Data.ToString());
    }
    
    /// <summary>
    /// Finds each section 1 field by searching rows 2 to 18, columns A to O, for a cell whose
    /// trimmed text equals sExlCol ignoring case, then takes the value two columns to the right. A
    /// label in B5 yields the text of D5. The first match wins, and a blank value becomes DBNull.
    /// sOtherDetails always comes from A17. The mappings must include sUser and sOtherDetails
    /// columns, since setting a column the table lacks throws.
    /// </summary>
    private static DataTable ReadHeaderFields(ExcelWorksheet sheet, IEnumerable<ExcelFieldMap> mappings, int userId)
    {
        var fieldList = mappings.Where(m => m.iSection == 1).ToList();
        var table = new DataTable();

        foreach (var field in fieldList)
        {
            if (!table.Columns.Contains(field.sTblCol))
            {
                table.Columns.Add(field.sTblCol, typeof(string));
            }
        }
        var row = table.NewRow();

        foreach (var field in fieldList)
        {
            string? value = null;
            for (var r = 2; r <= 18 && value == null; r++)
            {
                for (var c = 1; c <= 15; c++)
                {
                    if (sheet.Cells[r, c].Text?.Trim().Equals(field.sExlCol, StringComparison.OrdinalIgnoreCase) != true) continue;
                    value = sheet.Cells[r, c + 2].Text?.Trim();
                    break;
                }
            }

            row[field.sTblCol] = !string.IsNullOrWhiteSpace(value) ? value.ToString() : DBNull.Value;
        }
        
        row["sUser"] = userId;
        row["sOtherDetails"] = sheet.Cells["A17"].Text?.Trim();

        table.Rows.Add(row);
        return table;
    }
    
    /// <summary>
    /// Row 19 holds the column labels, and item data runs from row 20 to the last used row of the
    /// sheet. Rows with a blank column A are skipped rather than ending the scan. For each section
    /// 2 field, the first column from A to R whose row 19 label matches sExlCol (trimmed,
    /// case-insensitive) supplies the value. Fields without a matching label stay DBNull.
    /// </summary>
    private static DataTable ReadItemRows(ExcelWorksheet sheet, IEnumerable<ExcelFieldMap> mappings, int userId)
    {
        var fieldList = mappings.Where(m => m.iSection == 2).ToList();
        var table = new DataTable();

        foreach (var field in fieldList)
        {
            table.Columns.Add(field.sTblCol);
        }

        var startRow = 20;
        for (var row = startRow; row <= sheet.Dimension.End.Row; row++)
        {
            if (string.IsNullOrWhiteSpace(sheet.Cells[row, 1].Text))
            {
                continue;
            }
            var dataRow = table.NewRow();
            foreach (var field in fieldList)
            {
                for (var col = 1; col <= 18; col++)
                {
                    if (sheet.Cells[19, col].Text?.Trim().Equals(field.sExlCol, StringComparison.OrdinalIgnoreCase) != true) continue;
                    dataRow[field.sTblCol] = sheet.Cells[row, col].Text?.Trim();
                    break;
                }
            }
            
            // sUser and sRFQNo must be among the mapped columns or these assignments throw. The
            // RFQ number is read from Q3 for every row.
            dataRow["sUser"] = userId;
            dataRow["sRFQNo"] = sheet.Cells["Q3"].Text?.Trim();

            table.Rows.Add(dataRow);
        }

        return table;
    }
    
    /// <summary>
    /// Looks for each section 3 label in column K, from row 20 + itemRowCount to the last used row,
    /// and takes the value from column L of the matching row. With 5 item rows, the scan begins at
    /// row 25. Missing or blank values become DBNull.
    /// </summary>
    private static DataTable ReadFooterFields(ExcelWorksheet sheet, IEnumerable<ExcelFieldMap> mappings,int itemRowCount)
    {
        var fieldList = mappings.Where(m => m.iSection == 3).ToList();
        var table = new DataTable();

        foreach (var field in fieldList)
        {
            if (!table.Columns.Contains(field.sTblCol))
            {
                table.Columns.Add(field.sTblCol, typeof(string));
            }
        }
        var row = table.NewRow();
        
        foreach (var field in fieldList)
        {
            string? value = null;
            for (var r = 20 + itemRowCount; r <= sheet.Dimension.End.Row; r++)
            {
                var cell = sheet.Cells[r, 11].Text?.Trim();
                if (string.IsNullOrEmpty(cell) || !cell.Equals(field.sExlCol, StringComparison.OrdinalIgnoreCase)) continue;
                value = sheet.Cells[r, 12].Text?.Trim();
                break;
            }

            row[field.sTblCol] = !string.IsNullOrWhiteSpace(value) ? value.ToString() : DBNull.Value;
        }
        table.Rows.Add(row);
        return table;
    }
    
    /// <summary>
    /// Copies the first footer row into the first header row, adding any footer columns the header
    /// lacks and overwriting same-named ones. An empty header table gets a blank row first.
    /// footerTable must have at least one row, or Rows[0] throws.
    /// </summary>
    private static void AddFooterToHeader(DataTable headerTable, DataTable footerTable)
    {
        if (headerTable.Rows.Count == 0)
        {
            headerTable.Rows.Add(headerTable.NewRow());
        }

        var headerRow = headerTable.Rows[0];
        
        foreach (DataColumn column in footerTable.Columns)
        {
            if (!headerTable.Columns.Contains(column.ColumnName))
            {
                headerTable.Columns.Add(column.ColumnName);
            }

            var value = footerTable.Rows[0][column.ColumnName];
            headerRow[column.ColumnName] = value;
        }
    }

    /// <summary>
    /// Same flow as ImportExcel, but reads the positions SetRFQValues writes: items from row 3,
    /// with row 2 as the label row. The RFQ number comes from the caller instead of the sheet. The
    /// result is the body data the repository returns after the bulk insert.
    /// </summary>
    public async Task<DataTable> ExtractExcel(FileUploadInfo excelFile, DocType docType, string rfqNo)
    {
        using var stream = new MemoryStream();
        await excelFile.FileContent.CopyToAsync(stream);
        stream.Position = 0;
        using var package = new ExcelPackage(stream);
        
        var sheet = package.Workbook.Worksheets[$"{docType}"] 
                    ?? throw new InvalidOperationException($"Worksheet '{docType}' not found in the uploaded Excel file.");
        
        var rootPath = _documentSettings.UserFilePath;
        var database = await _authenticationContext.GetDatabase();
        var path = Path.Combine(rootPath,database, "ExcelImp");
        var uploadFileResult = await _fileService.UploadFile(excelFile, path);
        if (uploadFileResult.ErrorType != ErrorType.None)
        {
            _logger.LogInformation(uploadFileResult.OutputMessage ?? "");
        }
        
        var fieldMappings = await _documentRepository.GetImportFields(docType);
        if (fieldMappings == null || !fieldMappings.Any())
        {
            throw new InvalidOperationException($"No import field mappings found for DocType '{docType}'.");
        }

        var userId = await _authenticationContext.GetUserId("");
        var itemTable = ExtractItemRows(sheet, fieldMappings,userId,rfqNo);

        if (itemTable.Rows.Count == 0)
        {
            throw new Exception("Body data is missing for excel importing.");
        }

        await _documentRepository.ClearImportTable(docType);
        await _documentRepository.BulkInsertData(itemTable, docType,false);
        return await _documentRepository.GetExcelBodyData(docType);
    }
    
    /// <summary>
    /// Scanning stops at the first blank cell in column A, whereas ReadItemRows skips such rows and
    /// continues. SetRFQValues writes nothing to column A of its summary rows, so when the template
    /// leaves those cells blank, the scan ends at the Gross Value row. Labels are matched against
    /// row 2 over columns A to S, the 19 columns SetRFQValues fills.
    /// </summary>
    private DataTable ExtractItemRows(ExcelWorksheet sheet, IEnumerable<ExcelFieldMap> mappings,int userId,string rfqNo)
    {
        var fieldList = mappings.Where(m => m.iSection == 2).ToList();
        var table = new DataTable();

        foreach (var field in fieldList)
        {
            table.Columns.Add(field.sTblCol);
        }

        var startRow = 3; 
        for (var row = startRow; row <= sheet.Dimension.End.Row; row++)
        {
            if (string.IsNullOrWhiteSpace(sheet.Cells[row, 1].Text))
            {
                break; 
            }
            var dataRow = table.NewRow();
            foreach (var field in fieldList)
            {
                for (var col = 1; col <= 19; col++)
                {
                    if (sheet.Cells[2, col].Text?.Trim().Equals(field.sExlCol, StringComparison.OrdinalIgnoreCase) != true) continue;
                    dataRow[field.sTblCol] = sheet.Cells[row, col].Text?.Trim();
                    break;
                }
            }
            
            dataRow["sUser"] = userId;
            dataRow["sRFQNo"] = rfqNo;

            table.Rows.Add(dataRow);
        }

        return table;
    }

    /// <summary>
    /// Builds the report parameters Id, BE, User and ChannelId from the arguments and the
    /// authentication context. A DataSet with no tables is rejected before any rendering.
    /// </summary>
    public async Task<string> GeneratePdf(int id,int be,DocType docType)
    {
        var response = await _documentRepository.GetPdfDetails(id, be, docType);
        
        if (response.Tables.Count == 0)
        {
            throw new Exception($"Data Missing for {docType} pdf generation.");
        }
        
        var parameters = new Dictionary<string, string>
        {
            ["Id"] = id.ToString(),
            ["BE"] = be.ToString(),
            ["User"] =  (await _authenticationContext.GetUserId("")).ToString(),
            ["ChannelId"] =  (await _authenticationContext.GetChannelId()).ToString()
        };
        
        return await GeneratePdfFromRdl(docType, response, parameters);
    }
    
    /// <summary>
    /// Renders the RDL template named after the DocType (e.g. PO.rdl under ResourcePath) to PDF.
    /// When pdfName is given, it replaces the DocType as the file name prefix. As with the Excel
    /// export, the file is written under DocumentPath and the GetDocumentPath form of the same path
    /// is returned. Errors are logged with the exception and rethrown.
    /// </summary>
    private async Task<string> GeneratePdfFromRdl(DocType docType,DataSet data,Dictionary<string, string>? parameters = null,string? pdfName = null)
    {
        try
        {
            var database = await _authenticationContext.GetDatabase();
            
            var fileName = $"{pdfName ?? docType.ToString()}_{DateTime.UtcNow:yyyyMMddHHmmss}_{Guid.NewGuid():N}.pdf";
            var pdfFilePath = Path.Combine(_documentSettings.DocumentPath, database, fileName);
            var getPdfFilePath = Path.Combine(_documentSettings.GetDocumentPath, database, fileName);

            var resourcePath = _documentSettings.ResourcePath;
            var rdlFilePath = Path.Combine(resourcePath, $"{docType}.rdl");

            if (!File.Exists(rdlFilePath))
            {
                throw new FileNotFoundException($"{docType} Template not found", rdlFilePath);
            }

            // EnableExternalImages lets the report show images referenced from outside the report
            // definition.
            var report = new LocalReport()
            {
                EnableExternalImages = true
            };
            
            using var fs = new FileStream(rdlFilePath, FileMode.Open, FileAccess.Read);
            report.LoadReportDefinition(fs);
            
            // Table i is registered as DataSet{i+1}, so table 0 binds to DataSet1; these names
            // must match the dataset names declared in the RDL file.
            for (var i = 0; i < data.Tables.Count; i++)
            {
                report.DataSources.Add(new ReportDataSource($"DataSet{i + 1}", data.Tables[i]));
            }
            
            if (parameters?.Count > 0)
            {
                report.SetParameters(parameters.Select(p => new ReportParameter(p.Key, p.Value)));
            }
            
            // Render("PDF") returns the whole document as a byte array, which is written in one
            // call after the per-database folder is created.
            var pdfBytes = report.Render("PDF");
            Directory.CreateDirectory(Path.GetDirectoryName(pdfFilePath)!);
            await File.WriteAllBytesAsync(pdfFilePath, pdfBytes);
            
            _logger.LogInformation("{DocType} PDF generated and saved successfully at Path - {PdfFilePath}", docType, pdfFilePath);
            
            return getPdfFilePath;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"An error occurred while generating the PDF for {docType}.");
            throw;
        }
    }
    
}
