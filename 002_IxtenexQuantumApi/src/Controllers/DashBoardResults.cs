using Ixtenex.Service.Common.Enums;

namespace Ixtenex.Quantum.Api.Controllers
{
    /// <summary>
    /// Error codes of the dashboard endpoints: a database error, any other failure, a rejected request.
    /// </summary>
    public enum ResultType
    {
        ExceptionError = -4,
        CommonError = -6,
        RequestError = -5
    }

    /// <summary>
    /// The dashboard's names for the response handler's results.
    /// </summary>
    public static class DBError
    {
        public const ErrorType Duplicate = ErrorType.Conflict;
        public const ErrorType Database = ErrorType.DatabaseError;
        public const ErrorType Validation = ErrorType.Validation;
    }
}
