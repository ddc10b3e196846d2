namespace Ixtenex.Service.Common.Models
{
    /// <summary>
    /// Answer of another service. On failure Data is null and Error is a JSON object
    /// {"ProxyApiError":{"ErrorMessage":"{\"message\":...}"}}.
    /// </summary>
    public class ServiceResult<T>
    {
        public bool Success { get; set; }
        public T? Data { get; set; }
        public object? Error { get; set; }
    }
}
