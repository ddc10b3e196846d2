/*
 * Selects every t_m_MastersFields column for rows whose iMasterId equals the @masterId parameter.
 */
namespace Ixtenex.Security.WebApi.Repositories.DataScripts
{
    public static class MasterFieldScripts
    {
        public static string GetMastersField()
        {
            return "SELECT * FROM t_m_MastersFields WHERE iMasterId=@masterId";
        }
    }
}
