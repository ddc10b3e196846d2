/*
 * Repository call result: optional data, an error type and a message.
 */
using Ixtenex.Security.WebApi.Enums;

namespace Ixtenex.Security.WebApi.Models;

public class RepositoryResponse
{
    public object? Data { get; set; }
    public ErrorType ErrorType { get; set; }
    public string? ErrorMessage { get; set; }
}
