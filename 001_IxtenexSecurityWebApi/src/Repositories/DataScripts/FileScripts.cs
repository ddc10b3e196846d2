/*
 * Provides a t_m_File lookup by the @id parameter and the name of the file insert procedure.
 */
namespace Ixtenex.Security.WebApi.Repositories.DataScripts
{
    public static class FileScripts
    {
        public static string GetFileByIdSql()
        {
            return "SELECT * FROM t_m_File WHERE iId=@id";
        }

        public static string InsertFileProcedure()
        {
            return "Insert_t_m_File";
        }
    }
}
