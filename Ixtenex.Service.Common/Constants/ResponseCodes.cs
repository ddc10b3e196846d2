namespace Ixtenex.Service.Common.Constants
{
    /// <summary>
    /// Codes carried in ApiResponse.Code: -5 a rejected request, -4 a database error, -6 any other
    /// failure; 1 a success.
    /// </summary>
    public static class ResponseCodes
    {
        public const int SuccessCode = 1;
        public const int AuthenticationCode = SuccessCode;
        public const int BadRequestCode = -5;
        public const int SqlError = -4;
        public const int ExceptionCode = -6;
    }
}
