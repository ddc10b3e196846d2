/*
 * Names the four stored procedures UsersRepository runs for user summary, roles, details and
 * deletion; any parameters, such as @iId and @iUser, are built in the repository.
 */
namespace Ixtenex.Security.WebApi.Repositories.DataScripts
{
    public class UsersScripts
    {
        public static string GetUserSummaryProcedure()
        {
            return "xsp_sec_GetUserSummary";
        }

        public static string GetRolesProcedure()
        {
            return "xsp_sec_u_getRole";
        }

        public static string GetUserDetailsProcedure()
        {
            return "xsp_sec_u_getUserDetails";
        }

        public static string DeleteUserProcedure()
        {
            return "xsp_sec_Delete_User";
        }
    }
}
