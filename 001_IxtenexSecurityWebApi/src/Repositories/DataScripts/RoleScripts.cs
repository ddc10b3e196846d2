/*
 * Returns, as plain unbracketed strings, the names of the stored procedures behind role
 * administration, from summary and detail reads through profile, action, master, entry-restriction
 * and transaction-rights lookups to role deletion and creation. Each is a bare name, so the
 * executing code supplies every parameter.
 */
namespace Ixtenex.Security.WebApi.Repositories.DataScripts
{
    /// <summary>
    /// Declared as an ordinary class, but every member is static, so callers use RoleScripts
    /// members without creating an instance.
    /// </summary>
    public class RoleScripts
    {
        public static string GetRoleSummaryProcedure()
        {
            return "xsp_Sec_GetRoleSummary";
        }

        public static string GetProfilesProcedure()
        {
            return "xsp_Sec_GetProfiles";
        }

        public static string GetRoleProfilesProcedure()
        {
            return "xsp_secRoleProfiles";
        }

        public static string GetRoleDetailsProcedure()
        {
            return "xsp_sec_GetRoleDetails";
        }

        public static string GetRoleActionsProcedure()
        {
            return "xsp_Sec_Role_getActions";
        }

        public static string GetMastersProcedure()
        {
            return "xsp_sec_GetMasters";
        }

        public static string GetEntryRestrictionProcedure()
        {
            return "xsp_sec_get_r_EntryRestriction";
        }

        public static string GetTransactionRightsProcedure()
        {
            return "xsp_sec_get_r_TransactionRights";
        }

        public static string DeleteRoleProcedure()
        {
            return "xsp_sec_Delete_Role";
        }

        public static string GetMasterDataProcedure()
        {
            return "xsp_sec_GetMasterData";
        }

        public static string UpsertRoleProcedure()
        {
            return "xsp_sec_CreateRole_ixtenex";
        }
    }
}
