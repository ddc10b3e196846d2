using Ixtenex.Service.Common.Enums;

namespace Ixtenex.Service.Common.ApiResponse
{
    /// <summary>
    /// Result of a procedure: @OutId, @OutMsg, the first result set (or another value such as a
    /// stored file name) and the ErrorType the response handler derived.
    /// </summary>
    public class RepositoryResponse
    {
        public int OutputId { get; set; }
        public string? OutputMessage { get; set; }
        public object? Data { get; set; }
        public ErrorType ErrorType { get; set; }

        /// <summary>
        /// The work was saved but sending its e-mail failed.
        /// </summary>
        public static RepositoryResponse PartialSuccess(string message, int outputId) =>
            new() { OutputMessage = message, OutputId = outputId, ErrorType = ErrorType.EmailError };
    }

    public class ProcedureResponse : RepositoryResponse
    {
    }
}
