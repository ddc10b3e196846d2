/*
 * Supplies the stored procedure names that CountryRepository runs to upsert countries and to list
 * them.
 */
namespace Ixtenex.Security.WebApi.Repositories.DataScripts
{
    public static class CountryScripts
    {
        public static string UpsertCountryProcedure()
        {
            return "[xsp_m_InsCountry]";
        }

        public static string GetCountryProcedure()
        {
            return "[xsp_m_GetCountry]";
        }
    }
}
