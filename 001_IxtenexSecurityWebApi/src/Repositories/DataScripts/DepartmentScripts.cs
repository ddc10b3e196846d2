/*
 * Supplies the bracket-quoted stored procedure names for writing department rows and for reading
 * them back.
 */
namespace Ixtenex.Security.WebApi.Repositories.DataScripts
{
    public static class DepartmentScripts
    {
        public static string UpsertDepartmentProcedure()
        {
            return "[xsp_m_InsDepartment]";
        }

        public static string GetDepartmentProcedure()
        {
            return "[xsp_m_GetDepartment]";
        }
    }
}
