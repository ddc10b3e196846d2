/*
 * Returns the fixed stored procedure names for users: client check, login validation, forgot and
 * reset password, logout, screens and actions, user summary, details, upsert and delete, time zone
 * and role drop-down lists, image and signature files, password updates, and user-document
 * mapping. Each method takes no input and returns one literal, so renaming a procedure in the
 * database needs only the matching string changed here.
 */
namespace Ixtenex.Quantum.Api.Repositories.DataScripts
{
    public static class UserScripts
    {
        /// <summary>
        /// Client check, logout and user screens use the xsp prefix rather than ssp; each string is
        /// returned exactly as written.
        /// </summary>
        public static string CheckClientProcedure()
        {
            return "xsp_s_CheckClient_GT";
        }

        public static string ValidateCredentialsProcedure()
        {
            return "ssp_s_UserLogin_GT";
        }

        public static string ForgotPasswordProcedure()
        {
            return "ssp_t_ForgotPassword";
        }

        public static string ResetPasswordProcedure()
        {
            return "ssp_t_ResetPassword_UT";
        }

        public static string LogoutProcedure()
        {
            return "xsp_s_Logout_DL";
        }

        public static string GetScreensProcedure()
        {
            return "ssp_s_Screen_GS";
        }

        public static string GetUserScreensProcedure()
        {
            return "xsp_s_UserScreen_GT";
        }

        public static string GetUserActionProcedure()
        {
            return "ssp_s_UserAction_GT";
        }

        public static string GetUserSummaryProcedure()
        {
            return "ssp_s_User_GS";
        }

        public static string GetUserDetailsProcedure()
        {
            return "ssp_s_User_GT";
        }

        public static string UpsertUserProcedure()
        {
            return "ssp_s_User_AM";
        }

        public static string DeleteUserProcedure()
        {
            return "ssp_s_User_DL";
        }

        public static string GetTimeZoneListProcedure()
        {
            return "ssp_m_TimeZone_DDL";
        }

        public static string GetRoleListProcedure()
        {
            return "ssp_s_Role_DDL";
        }

        public static string UpdateUserFilesProcedure()
        {
            return "ssp_s_UserImageSignature_UT";
        }

        public static string DeleteUserFileProcedure()
        {
            return "ssp_s_UserImageSignature_DL";
        }

        /// <summary>
        /// Password changes use ssp_s_Password_UT and ssp_s_OtherUserPassword_UT, which are
        /// separate from the procedures returned by ForgotPasswordProcedure and
        /// ResetPasswordProcedure.
        /// </summary>
        public static string UpdatePasswordProcedure()
        {
            return "ssp_s_Password_UT";
        }

        public static string UpdateOtherUserPasswordProcedure()
        {
            return "ssp_s_OtherUserPassword_UT";
        }

        public static string UpsertUserDocMapProcedure()
        {
            return "ssp_t_UserDocMap_AM";
        }
    }
}
