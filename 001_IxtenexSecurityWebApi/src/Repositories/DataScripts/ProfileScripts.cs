/*
 * Returns the unbracketed names of the stored procedures behind profile maintenance, from
 * read-only lookups to adding, name checking and deletion. Every member is static, so callers
 * reach them through the type name even though the class itself is not declared static.
 */
namespace Ixtenex.Security.WebApi.Repositories.DataScripts
{
    public class ProfileScripts
    {
        public static string GetProfileSummaryProcedure()
        {
            return "xsp_sec_GetProfileSummary";
        }

        public static string GetActionsProcedure()
        {
            return "xsp_sec_GetActions";
        }

        public static string GetMenuDataProcedure()
        {
            return "xsp_sec_GetMenuData";
        }

        public static string UpsertProfileProcedure()
        {
            return "xsp_sec_AddProfile";
        }

        public static string CheckProfileNameProcedure()
        {
            return "xsp_sec_checkProfileName";
        }

        public static string GetProfileDetailsProcedure()
        {
            return "xsp_sec_GetProfileDetails";
        }

        public static string DeleteProfileProcedure()
        {
            return "xsp_sec_Delete_Profile";
        }
    }
}
