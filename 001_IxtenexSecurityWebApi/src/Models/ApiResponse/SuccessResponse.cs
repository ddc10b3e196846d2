/*
 * Response envelopes: a success carries a fixed Success status with a message and data, and an
 * error carries a fixed Failure status with a message only.
 */
using Ixtenex.Security.WebApi.Enums;

namespace Ixtenex.Security.WebApi.Models.ApiResponse;

public sealed class SuccessResponse<TMessage, TData>(TMessage message, TData data)
{
    public ResponseStatus Status { get; } = ResponseStatus.Success;
    public TMessage Message { get; } = message;
    public TData Data { get; } = data;
}

public sealed class ErrorResponse<TMessage>(TMessage message)
{
    public ResponseStatus Status { get; } = ResponseStatus.Failure;
    public TMessage Message { get; } = message;
}
