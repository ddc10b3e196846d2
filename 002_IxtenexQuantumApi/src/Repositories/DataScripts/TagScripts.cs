/*
 * Returns fixed stored procedure names for lookup data: tags, stock, master details, product
 * rates, product summaries, subcategories by category, product units and addresses. Each method
 * takes no input and returns its literal exactly as written.
 */
namespace Ixtenex.Quantum.Api.Repositories.DataScripts
{
    public static class TagScripts
    {
        public static string GetTagListProcedure()
        {
            return "ssp_Tags_DDL";
        }

        public static string GetStockProcedure()
        {
            return "ssp_GetStock ";
        }

        public static string GetMasterDetailsProcedure()
        {
            return "ssp_AllMasterDetails ";
        }

        public static string GetProductRateProcedure()
        {
            return "ssp_ProductRate";
        }

        public static string GetProductsSummaryProcedure()
        {
            return "Ssp_Product";
        }
        
        public static string GetSubcategoryByCategoryProcedure()
        {
            return "Ssp_Subcategory";
        }

        /// <summary>
        /// Address writes and reads use separate procedures: this one for upsert, and
        /// GetAddressProcedure for fetching.
        /// </summary>
        public static string UpsertAddressProcedure()
        {
            return  "ssp_m_Address" ;
        }

        public static string GetAddressProcedure()
        {
            return "ssp_m_GetAddress";
        }
        

        public static string GetProductUnitProcedure()
        {
            return "ssp_m_Productunit_ddl";
        }
    }
}
