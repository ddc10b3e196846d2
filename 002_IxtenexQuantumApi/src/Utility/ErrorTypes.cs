namespace Ixtenex.Quantum.Api.Utility
{
    /// <summary>
    /// Error codes of the document endpoints: a rejected request, a database error, any other failure.
    /// </summary>
    public enum ErrorTypes
    {
        BaseError = -5,
        DatabaseError = -4,
        GeneralError = -6
    }
}
