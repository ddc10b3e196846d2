/*
 * Holds SQL for table t_s_Database: look up a stored connection string by the @sDatabase name, or
 * list every row's id with sDatabase aliased as Company.
 */
namespace Ixtenex.Security.WebApi.Repositories.DataScripts
{
    public static class DefaultDbScripts
    {
        public static string GetConnectionStringSql()
        {
            return "select sConnection from [dbo].[t_s_Database] where sDatabase=@sDatabase";
        }

        public static string GetDatabaseSql()
        {
            return "select iId as Id,sDatabase as Company from [dbo].[t_s_Database]";
        }

        public static string GetDatabaseProcedure()
        {
            return "[xsp_s_GetDatabase]";
        }
    }
}
