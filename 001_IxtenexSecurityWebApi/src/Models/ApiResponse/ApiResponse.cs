/*
 * Two response envelopes. ApiResponse<T> holds a typed sequence. The non-generic ApiResponse holds
 * any object and is what CityController returns. Factories in both fill StatusCode with the
 * matching ASP.NET Core status constant, so the body repeats the HTTP status.
 */
using Ixtenex.Security.WebApi.Enums;

namespace Ixtenex.Security.WebApi.Models.ApiResponse;

public sealed class ApiResponse<T>
{
    public ResponseStatus Status { get; set; }
    public int StatusCode { get; set; }
    public string? Message { get; set; }
    public IEnumerable<T>? Result { get; set; }

    /// <summary>
    /// TResult is a separate type parameter from the class's T, so the returned envelope's element
    /// type follows the argument, not the T the method was called through.
    /// </summary>
    public static ApiResponse<TResult> Success<TResult>(IEnumerable<TResult> resultData)
    {
        return new ApiResponse<TResult>
        {
            Status = ResponseStatus.Success,
            StatusCode = StatusCodes.Status200OK,
            Result = resultData
        };
    }

    public static ApiResponse<TResult> Created<TResult>(IEnumerable<TResult> resultData)
    {
        return new ApiResponse<TResult>
        {
            Status = ResponseStatus.Success,
            StatusCode = StatusCodes.Status201Created,
            Result = resultData,
        };
    }
}

/// <summary>
/// Envelope of the controllers: StatusCode repeats the HTTP status that each factory stands for.
/// </summary>
public sealed class ApiResponse
{
    public ResponseStatus Status { get; set; }
    public int StatusCode { get; set; }
    public string? Message { get; set; }
    public object? Result { get; set; }

    /// <summary>
    /// Status is not assigned here or in Created and Delete, so it keeps the enum's default value;
    /// only the failure factories set ResponseStatus.Failure.
    /// </summary>
    public static ApiResponse Success(object? data) => new() { StatusCode = StatusCodes.Status200OK, Result = data };

    public static ApiResponse Created(string message, object? data = null) => new() { StatusCode = StatusCodes.Status201Created, Message = message, Result = data };

    /// <summary>
    /// Uses 200, not 204, so a message can still be returned after a delete.
    /// </summary>
    public static ApiResponse Delete(string? message) => new() { StatusCode = StatusCodes.Status200OK, Message = message };

    public static ApiResponse NotFound(string? message = null) => new() { Status = ResponseStatus.Failure, StatusCode = StatusCodes.Status404NotFound, Message = message };

    public static ApiResponse BadRequest(string message) => new() { Status = ResponseStatus.Failure, StatusCode = StatusCodes.Status400BadRequest, Message = message };

    /// <summary>
    /// CONFLICT maps to 409 and every other error type maps to 400, so INVALID gives 400, and so
    /// does any other value passed in.
    /// </summary>
    public static ApiResponse Failure(ErrorType errorType, string? message) =>
        new() { Status = ResponseStatus.Failure, StatusCode = errorType == ErrorType.CONFLICT ? StatusCodes.Status409Conflict : StatusCodes.Status400BadRequest, Message = message };
}
