/*
 * Returns stored procedure names for orders, wish lists and carts. The summary, details and delete
 * lookups switch on GsgDocType, give each of the three kinds its own procedure, and throw
 * System.Exception for any other value. The upsert procedures are not chosen through GsgDocType;
 * instead, each kind has its own method.
 */
using Ixtenex.Quantum.Api.Enums;

namespace Ixtenex.Quantum.Api.Repositories.DataScripts
{
    public static class GsgTransactionScripts
    {
        /// <summary>
        /// All three switch lookups use one name per kind and differ only in the suffix; for
        /// example, WishList gives ssp_t_WishList_GS, ssp_t_WishList_GT and ssp_t_WishList_DL.
        /// </summary>
        public static string GetGsgTransactionSummaryProcedure(GsgDocType docType)
        {
            return docType switch
            {
                GsgDocType.Order => "ssp_t_Order_GS",
                GsgDocType.WishList => "ssp_t_WishList_GS",
                GsgDocType.Cart => "ssp_t_Cart_GS",
                _ => throw new Exception($"Unsupported DocType: {docType}")
            };
        }

        public static string GetGsgTransactionDetailsProcedure(GsgDocType docType)
        {
            return docType switch
            {
                GsgDocType.Order => "ssp_t_Order_GT",
                GsgDocType.WishList => "ssp_t_WishList_GT",
                GsgDocType.Cart => "ssp_t_Cart_GT",
                _ => throw new Exception($"Unsupported DocType: {docType}")
            };
        }

        public static string DeleteGsgTransactionProcedure(GsgDocType docType)
        {
            return docType switch
            {
                GsgDocType.Order => "ssp_t_Order_DL",
                GsgDocType.WishList => "ssp_t_WishList_DL",
                GsgDocType.Cart => "ssp_t_Cart_DL",
                _ => throw new Exception($"Unsupported DocType: {docType}")
            };
        }       

        /// <summary>
        /// Because upserts are not routed through GsgDocType, adding a kind needs a new upsert
        /// method here as well as new arms in each switch above.
        /// </summary>
        public static string UpsertOrderRequestProcedure()
        {
            return "ssp_t_Order_AM";
        }

        public static string UpsertWishListProcedure()
        {
            return "ssp_t_WishList_AM";
        }

        public static string UpsertCartProcedure()
        {
            return "ssp_t_Cart_AM";
        }
    }
}
