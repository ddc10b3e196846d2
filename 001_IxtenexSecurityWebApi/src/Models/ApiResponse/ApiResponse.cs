using Ixtenex.Security.WebApi.Enums;

namespace Ixtenex.Security.WebApi.Models.ApiResponse;

public sealed class ApiResponse<T>
{
    public ResponseStatus Status { get; set; }
    public int StatusCode { get; set; }
    public string? Message { get; set; }
    public IEnumerable<T>? Result { get; set; }

    /// <summary>
    /// TResult is independent of T. Both factories set Status to Success and leave Message null.
    /// Success uses 200 and Created uses 201.
    /// </summary>
    public static ApiResponse<TResult> Success<TResult>(IEnumerable<TResult> resultData)
    {
        return new ApiResponse<TResult>
        {
            Status = ResponseStatus.Success,
            StatusCode = 200,
            Result = resultData
        };
    }

    public static ApiResponse<TResult> Created<TResult>(IEnumerable<TResult> resultData)
    {
        return new ApiResponse<TResult>
        {
            Status = ResponseStatus.Success,
            StatusCode = 201,
            Result = resultData,
        };
    }
}
