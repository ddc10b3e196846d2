/*
 * Maps document types and actions to stored procedure names for vendors, purchase requests, RFQs,
 * quotations, quotation history and purchase orders. The summary, details, list and delete lookups
 * switch on DocType, and each accepts a different set of types, throwing ArgumentException for the
 * rest. The remaining methods return one fixed name each, for attachments, document numbers and
 * lists, quotation steps, purchase order steps and invoices.
 */
using Ixtenex.Quantum.Api.Enums;

namespace Ixtenex.Quantum.Api.Repositories.DataScripts
{
    public static class TransactionScripts
    {
        /// <summary>
        /// Summary lists support vendors, purchase requests, RFQs, quotations and purchase orders;
        /// any other type throws an ArgumentException.
        /// </summary>
        public static string GetTransactionSummaryProcedure(DocType docType)
        {
            return docType switch
            {
                DocType.Vendor => "ssp_m_Vendor_GS",
                DocType.PR => "ssp_t_PurchaseRequest_GS",
                DocType.RFQ => "ssp_t_RFQ_GS",
                DocType.Quotation => "ssp_t_Quotation_GS",
                DocType.PO => "ssp_t_PO_GS",
                _ => throw new ArgumentException($"Unsupported DocType: {docType}")
            };
        }
        /// <summary>
        /// Besides the list lookup, this is the only switch that accepts QuotationHS. It maps
        /// QuotationHS to ssp_t_Quotation_HS, the same name that GetQuotationHistoryProcedure
        /// returns.
        /// </summary>
        public static string GetTransactionDetailsProcedure(DocType docType)
        {
            return docType switch
            {
                DocType.Vendor => "ssp_m_Vendor_GT",
                DocType.PR => "ssp_t_PurchaseRequest_GT",
				DocType.RFQ => "ssp_t_RFQ_GT",
                DocType.Quotation => "ssp_t_Quotation_GT",
                DocType.QuotationHS => "ssp_t_Quotation_HS",
				DocType.PO => "ssp_t_PO_GT",
                _ => throw new ArgumentException($"Unsupported DocType: {docType}")
            };
        }
        /// <summary>
        /// List lookups do not cover Vendor or RFQ, so those types throw an ArgumentException here
        /// even though they work for summaries.
        /// </summary>
        public static string GetTransactionListProcedure(DocType docType)
        {
            return docType switch
            {
                DocType.PR => "ssp_t_PR_DDL",
                DocType.Quotation => "ssp_t_Quotation_DDL",
                DocType.PO => "ssp_t_PO_DDL", 
                DocType.QuotationHS => "ssp_t_Revision_DDL",
                _ => throw new ArgumentException($"Unsupported DocType: {docType}")
            };
        }

        /// <summary>
        /// Delete covers only Vendor and PR; every other DocType, including RFQ, Quotation and PO,
        /// throws.
        /// </summary>
        public static string DeleteTransactionProcedure(DocType docType)
        {
            return docType switch
            {
                DocType.Vendor => "ssp_m_Vendor_DL",
                DocType.PR => "ssp_t_PR_DL",
                _ => throw new ArgumentException($"Unsupported DocType: {docType}")
            };
        }

        /// <summary>
        /// Document number and document list names are fixed and do not depend on DocType.
        /// </summary>
        public static string GetDocNoProcedure()
        {
            return "ssp_t_DocNo_GT";
        }

        public static string GetDocListProcedure()
        {
            return "ssp_DocList_DDL";
        }

        /// <summary>
        /// VendorRepository.UpdateTransactionAttachments calls this and sends the DocType as an int
        /// parameter, so the procedure name itself does not vary by document type.
        /// </summary>
        public static string TransactionAttachmentProcedure()
        {
            return "ssp_t_Atc_UT";
        }

        /// <summary>
        /// VendorRepository.DeleteTransactionAttachments calls this with TransId, TransdtId, SLNo,
        /// DocType and Type parameters.
        /// </summary>
        public static string DeleteTransactionAttachmentsProcedure()
        {
            return "ssp_t_Atc_DL";
        }

        public static string UpsertPurchaseRequestProcedure()
        {
            return "ssp_t_PR_AM";
        }

        /// <summary>
        /// The quotation flow uses separate fixed procedures for saving, authorising, negotiating,
        /// analysis, choosing the winner, history and negotiation remarks.
        /// </summary>
        public static string UpsertQuotationProcedure()
        {
            return "ssp_t_Quotation_AM";
        }
        public static string AuthorizeQuotationProcedure()
        {
            return "ssp_t_Quotation_APR";
        }
        public static string NegotiateQuotationProcedure()
        {
            return "ssp_t_Quotation_NG";
        }
        public static string GetQuotationAnalysisProcedure()
        {
            return "ssp_t_QuotationAnalysis";
        }
        public static string UpdateWinningQuotationProcedure()
        {
            return "ssp_t_WinQuotation";
        }
        public static string GetQuotationHistoryProcedure()
        {
            return "ssp_t_Quotation_HS";
        }
        public static string GetNegotiationRemarksProcedure()
        {
            return "ssp_t_NegotiationRemarks_GT";
        }
        /// <summary>
        /// Purchase orders have fixed procedures for processing, updating and amendment, in
        /// addition to the DocType-based PO lookups above.
        /// </summary>
        public static string ProccessPurchaseOrderProcedure()
        {
            return "ssp_t_PO_Auth";
        }
        public static string UpdatePurchaseOrderProcedure()
        {
            return "ssp_t_PO_UT";
        }
        public static string AmendmentPurchaseOrderProcedure()
        {
            return "ssp_t_PO_Amendament";
        }


        /// <summary>
        /// Invoice update and invoice request each use their own fixed procedure, not tied to
        /// DocType.
        /// </summary>
        public static string UpdatePurchaseInvoiceProcedure()
        {
            return "ssp_t_PI_AM";
        }
        public static string InvoiceRequestProcedure()
        {
            return "ssp_t_InvoiceRequest";
        }


    }
}
