namespace Ixtenex.Service.Common.Enums
{
    /// <summary>
    /// Outcome of a repository call. Names of one meaning share one value, because each controller
    /// reads the same result under its own names: success, conflict (409), database error (400,
    /// logged), validation (400) and "saved, but a later step failed" (201 with code -6, or 400
    /// -6 for uploads). Success is 0, so an unset ErrorType means no error.
    /// </summary>
    public enum ErrorType
    {
        Success = 0,
        None = Success,

        Conflict = 1,
        CustomError = Conflict,
        NotFound = Conflict,
        ProcedureError = Conflict,

        DatabaseError = 2,
        Database = DatabaseError,
        Internal = DatabaseError,
        InternalError = DatabaseError,
        Exception = DatabaseError,

        Validation = 3,
        ValidationError = Validation,
        External = Validation,
        BadRequest = Validation,
        Failure = Validation,
        NotFoundError = Validation,
        InputDataValidationError = Validation,

        TransactionFailed = 4,
        UnknownError = TransactionFailed,
        Warning = TransactionFailed,
        EmailError = TransactionFailed,
        ReferentialConstraintsFailed = TransactionFailed,
        PartiallySuccessful = TransactionFailed,
        Duplicate = TransactionFailed,
        Failed = TransactionFailed,
        Error = TransactionFailed,

        Expired = 5
    }

    /// <summary>
    /// The names are sent to the database as text (@Type), so their spelling is data.
    /// </summary>
    public enum FieldType
    {
        File_Image,
        File_Signature
    }

    public enum ResponseStatus
    {
        Success,
        Failure,
        NotFound,
        Authentication
    }
}
