/*
 * Maps a DocType to stored procedure or import table names for Excel export, Excel import and PDF
 * printing. Each method that takes a DocType switches on it and throws System.Exception, not
 * ArgumentException, for any type it does not list. Of those five methods, three accept only RFQ,
 * the PDF lookup accepts only PO, and the Excel details lookup accepts both. The import fields and
 * clear-table procedures take no DocType.
 */
using Ixtenex.Quantum.Api.Enums;

namespace Ixtenex.Quantum.Api.Repositories.DataScripts
{
    public static class DocumentScripts
    {
       /// <summary>
       /// Export has one procedure per supported type; for example, DocType.PO yields ssp_t_PO_DW
       /// and DocType.RFQ yields ssp_t_RFQ_DW.
       /// </summary>
       public static string GetExcelDetailsProcedure(DocType docType)
        {
            return docType switch
            {
                DocType.RFQ => "ssp_t_RFQ_DW",
                DocType.PO => "ssp_t_PO_DW",
                _ => throw new Exception($"Unsupported DocType: {docType}")
            };
        }

        public static string GetImportFieldsProcedure()
        {
            return "ssp_ImpFld_GT";
        }

        public static string GetClearImportTableProcedure()
        {
            return "ssp_ImpData_DL";
        }

        /// <summary>
        /// isHeader chooses between the header table and the body table, and both branches know
        /// only RFQ: RFQ gives t_RFQHd_IMP when isHeader is true and t_RFQB_IMP when it is false.
        /// </summary>
        public static string GetImportTableName(DocType docType, bool isHeader)
        {
            if (isHeader)
            {
                return docType switch
                {
                    DocType.RFQ => "t_RFQHd_IMP",
                    _ => throw new Exception($"Unsupported DocType: {docType}")
                };
            }
            else
            {
                return docType switch
                {
                    DocType.RFQ => "t_RFQB_IMP",
                    _ => throw new Exception($"Unsupported DocType: {docType}")
                };
            }
        }

        public static string GetImportExcelProcedure(DocType docType)
        {
            return docType switch
            {
                DocType.RFQ => "ssp_t_RFQ_IMP",
                _ => throw new Exception($"Unsupported DocType: {docType}")
            };
        }

        public static string GetExcelBodyDataProcedure(DocType docType)
        {
            return docType switch
            {
                DocType.RFQ => "ssp_t_RFQBody_IMP",
                _ => throw new Exception($"Unsupported DocType: {docType}")
            };
        }

        /// <summary>
        /// RFQ throws here even though the Excel methods accept it.
        /// </summary>
        public static string GetPdfDetailsProcedure(DocType docType)
        {
            return docType switch
            {
                DocType.PO => "ssp_t_PO_PrintGT",
                _ => throw new Exception($"Unsupported DocType: {docType}")
            };
        }

    }
}
