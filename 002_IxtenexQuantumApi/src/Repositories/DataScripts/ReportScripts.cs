/*
 * Returns the fixed stored procedure name behind each report: quotation, purchase order, RFQ,
 * purchase request, vendor statement, log, purchase request posting and unposted items. Each
 * method takes no arguments and returns one literal, so changing which procedure a report uses is
 * a one-line edit here.
 */
namespace Ixtenex.Quantum.Api.Repositories.DataScripts
{
    public static class ReportScripts
    {
        public static string GetQuotationReportProcedure()
        {
            return "ssp_r_Quotation";
        }

        public static string GetPurchaseOrderReportProcedure()
        {
            return "ssp_r_PO";
        }

        public static string GetRFQReportProcedure()
        {
            return "ssp_r_RFQ";
        }

        public static string GetPurchaseRequestReportProcedure()
        {
            return "ssp_r_PR";
        }

        public static string GetVendorStatementReportProcedure()
        {
            return "ssp_r_VendorStatement";
        }

        public static string GetLogReportProcedure()
        {
            return "ssp_r_log";
        }

        public static string GetPurchaseRequestPostingReportProcedure()
        {
            return "ssp_r_Pr_Posting";
        }

        public static string GetUnpostedReportProcedure()
        {
            return "ssp_r_UnPosted";
        }        
    }
}
