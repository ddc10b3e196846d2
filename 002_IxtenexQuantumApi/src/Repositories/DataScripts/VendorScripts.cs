namespace Ixtenex.Quantum.Api.Repositories.DataScripts
{
    /// <summary>
    /// Procedure names used by VendorRepository.
    /// </summary>
    public static class VendorScripts
    {
        public static string UpsertVendorProcedure()
        {
            return "ssp_m_Vendor_AM";
        }

        public static string CheckVendorEmailProcedure()
        {
            return "ssp_m_Vendor_Email_CHK";
        }
        /// <summary>
        /// Only tag id 8 is mapped, and it returns the country list; any other id throws an
        /// ArgumentException with a message that calls the value a DocType.
        /// </summary>
        public static string GetDefaultTagListProcedure(int tagId)
        {
            return tagId switch
            {
                8 => "ssp_m_Country_DDL",
                _ => throw new ArgumentException($"Unsupported DocType: {tagId}")
            };
        }
        public static string GetVendorApprovalPendingProcedure()
        {
            return "ssp_t_VendorApprovalPending_GS";
        }

        public static string GetPRVendorListProcedure()
        {
            return "ssp_m_VendorQuAnalysis";
        }
        public static string VendorApproveProcedure()
        {
            return "ssp_m_VendorApprove";
        }
    }
}
