/*
 * Holds t_s_Users SQL listing every user's iId, sUserName and sEmail or fetching full rows by
 * @sUsername, plus the user insert procedure name.
 */
namespace Ixtenex.Security.WebApi.Repositories.DataScripts
{
    public static class UserScripts
    {
        public static string GetUserSql()
        {
            return "SELECT iId, sUserName, sEmail FROM t_s_Users";
        }
        public static string GetUserByNameSql()
        {
            return "SELECT * FROM t_s_Users WHERE sUsername=@sUsername";
        }
        public static string UpsertUserProcedure()
        {
            return "xsp_s_InsUser";
        }
    }
}
