/*
 * Returns fixed stored procedure names for dashboard details and notifications, one literal per
 * method with no input, so callers keep procedure names out of their own code. The notification
 * procedures come in two groups, one of them named with a New suffix.
 */
namespace Ixtenex.Quantum.Api.Repositories.DataScripts
{
    public static class DashBoardScripts
    {
        public static string GetDashboardDetailsProcedure()
        {
            return "ssp_d_Dashboard_GT";
        }

        public static string GetNotificationProcedure()
        {
            return "ssp_d_Notification_GT";
        }

        public static string UpdateNotificationProcedure()
        {
            return "ssp_d_Notification_RSP";
        }

        public static string GetAllNotificationProcedure()
        {
            return "ssp_d_Notification_GTNew";
        }

        public static string UpdateNotificationStatusProcedure()
        {
            return "ssp_d_Notification_RSPNew";
        }
    }
}
