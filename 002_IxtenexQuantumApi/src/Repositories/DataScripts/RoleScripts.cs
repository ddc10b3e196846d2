/*
 * Returns the fixed stored procedure names used for roles: summary, details, the action list,
 * upsert and delete. Each method takes no input and returns one literal string.
 */
namespace Ixtenex.Quantum.Api.Repositories.DataScripts
{
    public static class RoleScripts
    {
        public static string GetRoleSummaryProcedure()
        {
            return "ssp_s_Role_GS";
        }

        public static string GetRoleDetailsProcedure()
        {
            return "ssp_s_Role_GT";
        }

        public static string GetActionProcedure()
        {
            return "ssp_s_Action_GT";
        }

        public static string UpsertRoleProcedure()
        {
            return "ssp_s_Role_AM";
        }

        public static string DeleteRoleProcedure()
        {
            return "ssp_s_Role_DL";
        }
    }
}
