/*
 * Supplies the stored procedure names that CityRepository runs to upsert cities and to list them.
 */
namespace Ixtenex.Security.WebApi.Repositories.DataScripts
{
    public static class CityScripts
    {
        public static string UpsertCityProcedure()
        {
            return "[xsp_m_InsCity]";
        }

        public static string GetCitiesProcedure()
        {
            return "[xsp_m_GetCity]";
        }
    }
}
