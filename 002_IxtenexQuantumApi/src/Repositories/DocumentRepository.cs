/*
 * Moves document data between the application and the database for Excel export and import and for
 * PDF output, with DocumentScripts choosing procedure and table names per DocType. Read methods
 * pass an id or header id, BE and the current user to a procedure and return its DataSet or
 * DataTable as received. The import methods clear the import table for the doc type, user and
 * entity, bulk-copy DataTables into a header or body table, run the doc type's import procedure
 * with an output id and message, and read back body rows. Each of these is a separate call that
 * the caller sequences. Every method logs and rethrows failures.
 */
using Microsoft.Extensions.Logging;
using Ixtenex.Quantum.Api.Enums;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Service.Common.CommonHandler;
using Ixtenex.Service.Common.CommonService;
using Ixtenex.Service.Common.ApiResponse;
using System.Data.SqlClient;
using System.Data;
using Ixtenex.Quantum.Api.Repositories.DataScripts;

namespace Ixtenex.Quantum.Api.Repositories
{
    public class DocumentRepository : IDocumentRepository
    {
        private readonly ILogger<DocumentRepository> _logger;
        private readonly ICommonEntityService _commonEntityService;
        private readonly IAuthenticationContext _authenticationContext;
        /// <summary>
        /// Turns the ImportExcel procedure result into a RepositoryResponse.
        /// </summary>
        private readonly IRepositoryResponseHandler _responseHandler;
        public DocumentRepository(ICommonEntityService commonEntityService, ILogger<DocumentRepository> logger, IAuthenticationContext authenticationContext, IRepositoryResponseHandler responseHandler)
        {
            _commonEntityService = commonEntityService;
            _logger = logger;
            _authenticationContext = authenticationContext;
            _responseHandler = responseHandler;
        }

        /// <summary>
        /// DocType is not sent as a parameter here; it only picks the procedure name through
        /// DocumentScripts.
        /// </summary>
        public async Task<DataSet> GetExcelDetails(int headerId, int be, DocType docType)
        {
            try
            {
                var result = new DataSet();
              

                // The user id is awaited first because it goes into the collection initializer
                // alongside the request values.
                var userId = await _authenticationContext.GetUserId();
                var sqlParameter = new List<SqlParameter>
                {
                    new("@HeaderId",headerId),
                    new("@BE",be),
                    new("@User", userId),
                   
                };               
                result = await _commonEntityService.ExecuteAndFetchDataset(DocumentScripts.GetExcelDetailsProcedure(docType), sqlParameter.ToArray(), true);

                return result;

            }
            catch (Exception ex)
            {
                // Logs the message only and rethrows with the original stack trace.
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns the field map for importing a doc type, materialized as ExcelFieldMap entities
        /// by the common service.
        /// </summary>
        public async Task<IEnumerable<ExcelFieldMap>> GetImportFields(DocType docType)
        {
            try
            {

                // The enum is cast to int, so the procedure receives the doc type's numeric value
                // rather than its name.
                var sqlParameter = new List<SqlParameter>
                {
                    new("@DocType",(int)docType)
                };

                sqlParameter.Add(new("@UserId", await _authenticationContext.GetUserId()));
                // These procedures take @UserId and @EntityId rather than the @User and @ChannelId
                // used elsewhere, so each parameter name has to match the procedure it is sent to.
                sqlParameter.Add(new("@EntityId", await _authenticationContext.GetEntityId()));

               return await _commonEntityService.GetAllEntitiesAsync<ExcelFieldMap>(DocumentScripts.GetImportFieldsProcedure(), sqlParameter.ToArray());
               
            }
            catch (Exception ex)
            {

                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Clears the import rows for this doc type and the current user and entity, and returns
        /// the boolean that ExecuteProcedure reports.
        /// </summary>
        public async Task<bool> ClearImportTable(DocType docType)
        {
            try
            {
                var sqlParameter = new List<SqlParameter>
                {                   
                    new("@DocType",(int)docType)
                };

                sqlParameter.Add(new("@UserId", await _authenticationContext.GetUserId()));
                sqlParameter.Add(new("@EntityId", await _authenticationContext.GetEntityId()));
                return await _commonEntityService.ExecuteProcedure(DocumentScripts.GetClearImportTableProcedure(), sqlParameter.ToArray());
            }
            catch (Exception ex)
            {
                // Unlike most methods here, this logs the whole exception, including its stack
                // trace, together with the doc type.
                _logger.LogError($"Error occurred clearing import table for {docType}. {ex}");
                throw;
            }
        }

        /// <summary>
        /// Copies the rows of dataTable into the table that DocumentScripts names for the doc type
        /// and for the header or body part; no user or entity value is added here.
        /// </summary>
        public async Task BulkInsertData(DataTable dataTable, DocType docType,bool isHeader)
        {
            try
            {
                await _commonEntityService.BulkCopyForImport(DocumentScripts.GetImportTableName(docType, isHeader), dataTable);
            }
            catch (Exception ex)
            {
                // Labels the failing part in the log; for example, isHeader false gives "... bulk
                // insert for <docType> Body: <exception>".
                var type = isHeader ? "Header" : "Body";
                _logger.LogError($"Error occurred during bulk insert for {docType} {type}: {ex}");
                throw;
            }
        }

        public async Task<RepositoryResponse> ImportExcel(DocType docType, string excelName)
        {
            try
            {
                var sqlParameter = new List<SqlParameter>
                {
                    new ("@ExcelName",excelName)
                };

                sqlParameter.Add(new("@User", await _authenticationContext.GetUserId()));
                sqlParameter.Add(new("@OutId", SqlDbType.BigInt) { Direction = ParameterDirection.Output });
                sqlParameter.Add(new("@OutMsg", SqlDbType.VarChar,255) { Direction = ParameterDirection.Output });

                var response = await _commonEntityService.ExecuteProcedureWithResult(DocumentScripts.GetImportExcelProcedure(docType), sqlParameter.ToArray());
                return _responseHandler.ValidateFetchResults(response);

            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public async Task<DataTable> GetExcelBodyData(DocType docType)
        {
            try
            {
                var result = new DataTable();
                
                var sqlParameter = new List<SqlParameter>
                {                   
                    new("@User", await _authenticationContext.GetUserId()),
                  
                };
                result = await _commonEntityService.ExecuteAndFetchDataTable(DocumentScripts.GetExcelBodyDataProcedure(docType), sqlParameter.ToArray(), true);

                return result;

            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Works like GetExcelDetails but is keyed by a record id and also sends the channel id;
        /// the returned DataSet can hold several result tables.
        /// </summary>
        public async Task<DataSet> GetPdfDetails(int id, int be,DocType docType)
        {
            try
            {
                var result = new DataSet();               

                var sqlParameter = new List<SqlParameter>
                {
                    new("@Id",id),
                    new("@BE",be) ,                   
                };

                sqlParameter.Add(new("@User", await _authenticationContext.GetUserId()));
                sqlParameter.Add(new("@ChannelId", await _authenticationContext.GetChannelId()));

                result = await _commonEntityService.ExecuteAndFetchDataset(DocumentScripts.GetPdfDetailsProcedure(docType), sqlParameter.ToArray(), true);

                return result;

            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
    }
}
