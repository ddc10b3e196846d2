using Ixtenex.Service.Common.Constants;
using Ixtenex.Service.Common.Enums;
using Newtonsoft.Json.Linq;

namespace Ixtenex.Service.Common.ApiResponse
{
    /// <summary>
    /// The body of every answer: { Status, Code, Message, Response }. A not-found answer may travel
    /// with HTTP 200, so clients read Status and Code.
    /// </summary>
    public class ApiResponse
    {
        public ResponseStatus Status { get; set; }
        public int Code { get; set; }
        public string? Message { get; set; }
        public object? Response { get; set; }

        public static ApiResponse Success(object? data, string? message = null) =>
            new() { Status = ResponseStatus.Success, Code = ResponseCodes.SuccessCode, Message = message ?? "Success", Response = data };

        /// <summary>
        /// The data is JSON text already; it is embedded as JSON rather than as a string.
        /// </summary>
        public static ApiResponse UnSerializedSuccessResponse(object? data) =>
            Success(data is string json && !string.IsNullOrWhiteSpace(json) ? JToken.Parse(json) : data);

        public static ApiResponse NotFound(string? message = null) =>
            new() { Status = ResponseStatus.NotFound, Code = 0, Message = message ?? "Record(s) Not Found" };

        public static ApiResponse Failure(int code, string? message, object? data = null) =>
            new() { Status = ResponseStatus.Failure, Code = code, Message = message, Response = data };

        public static ApiResponse Created(string? message, object? data) =>
            new() { Status = ResponseStatus.Success, Code = ResponseCodes.SuccessCode, Message = message, Response = data };

        public static ApiResponse Delete(int code, string? message) =>
            new() { Status = ResponseStatus.Success, Code = code, Message = message };
    }
}
