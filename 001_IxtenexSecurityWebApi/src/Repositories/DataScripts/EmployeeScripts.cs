/*
 * Collects employee command text: bracket-quoted stored procedure names for upserts, relations,
 * document types and details, plus two parameterless SELECT statements that return every column
 * and row of t_m_EmployeeRelation and of the View_01_Employee view.
 */
namespace Ixtenex.Security.WebApi.Repositories.DataScripts
{
    public static class EmployeeScripts
    {
        public static string UpsertEmployeeProcedure()
        {
            return "[xsp_m_InsEmployee]";
        }

        public static string GetEmployeeProcedure()
        {
            return "[xsp_m_GetEmployee]";
        }

        /// <summary>
        /// Unlike the procedure names around it, this is raw SQL, so it has to be run as command
        /// text rather than as a stored procedure.
        /// </summary>
        public static string GetEmployeeRelationSql()
        {
            return "SELECT * FROM t_m_EmployeeRelation";
        }

        public static string InsertEmployeeRelation()
        {
            return "[xsp_m_EmployeeRelation]";
        }

        public static string GetEmployeeSql()
        {
            return "SELECT * FROM View_01_Employee";
        }

        public static string UpsertEmployeesDetailsProcedure()
        {
            return "[xsp_m_Ins_UP_Employee]";
        }

        public static string GetDocumentTypeProcedure()
        {
            return "[xsp_m_GetDocumenttype]";
        }

        public static string GetEmployeesDetailsProcedure()
        {
            return "[xsp_m_GetEmployeeDetails]";
        }
    }
}
