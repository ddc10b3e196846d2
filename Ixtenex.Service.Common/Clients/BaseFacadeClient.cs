/*
 * Calls another service and folds every outcome into a ServiceResult. GetAsync and
 * PostFormDataAsync only supply the HTTP call. Send runs it and reads the body. On a success
 * status it deserializes the body through Read. Otherwise it logs the failure and wraps the body,
 * a status line, or the caught exception's message through Error. Callers test Success instead of
 * catching the filtered network exceptions.
 */
using Ixtenex.Service.Common.Models;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixtenex.Service.Common.Clients
{
    /// <summary>
    /// Calls another service through a typed HttpClient (base address from ServiceEndpoints). A
    /// failure, an error status or an unreachable service alike, comes back as a ServiceResult
    /// with Data null and Error {"ProxyApiError":{"ErrorMessage":"{\"message\":...}"}}.
    /// </summary>
    public abstract class BaseFacadeClient
    {
        private readonly HttpClient _httpClient;
        private readonly ILogger _logger;

        protected BaseFacadeClient(HttpClient httpClient, ILogger logger)
        {
            _httpClient = httpClient;
            _logger = logger;
        }

        protected Task<ServiceResult<T>> GetAsync<T>(string relativeUrl) =>
            Send<T>(() => _httpClient.GetAsync(relativeUrl), relativeUrl);

        protected Task<ServiceResult<TResult>> PostFormDataAsync<TContent, TResult>(TContent content, string relativeUrl) where TContent : HttpContent =>
            Send<TResult>(() => _httpClient.PostAsync(relativeUrl, content), relativeUrl);

        /// <summary>
        /// Read runs inside the try, but a JSON error is not among the filtered types. A success
        /// body that fails to deserialize therefore throws past this method.
        /// </summary>
        private async Task<ServiceResult<T>> Send<T>(Func<Task<HttpResponseMessage>> send, string relativeUrl)
        {
            string body;
            try
            {
                // The response is disposed when the try block ends, after its body has been read.
                using var response = await send();
                body = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                    return new ServiceResult<T> { Success = true, Data = Read<T>(body) };
                _logger.LogError("{Url} answered {Status}: {Body}", relativeUrl, (int)response.StatusCode, body);
                // An empty error body becomes, for example, "503 Service Unavailable", so the
                // error message is never blank.
                if (string.IsNullOrWhiteSpace(body))
                    body = $"{(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or InvalidOperationException)
            {
                // TaskCanceledException covers an HttpClient timeout as well as cancellation.
                _logger.LogError("{Url} failed: {Message}", relativeUrl, ex.Message);
                body = ex.Message;
            }
            return new ServiceResult<T> { Success = false, Error = Error(body) };
        }

        private static T? Read<T>(string body)
        {
            // For a string result, a JSON string literal such as "\"abc\"" is unquoted to abc. Any
            // other body, including plain text, is returned raw instead of being parsed.
            if (typeof(T) == typeof(string))
                return (T)(object)(body.TrimStart().StartsWith('"') ? JsonConvert.DeserializeObject<string>(body)! : body);
            return JsonConvert.DeserializeObject<T>(body);
        }

        /// <summary>
        /// The error text as a JSON object with "message": kept when the service sent one already.
        /// </summary>
        private static JObject Error(string body)
        {
            string message;
            try
            {
                // A body like {"message":"x"} is kept unchanged. Any other JSON, such as
                // {"error":"x"}, an array or a scalar, is wrapped as {"message": body}.
                message = JToken.Parse(body) is JObject json && json["message"] != null ? body : new JObject { ["message"] = body }.ToString();
            }
            catch (JsonReaderException)
            {
                message = new JObject { ["message"] = body }.ToString();
            }
            // ErrorMessage holds the JSON as a string, not an object, so readers must parse it a
            // second time.
            return new JObject { ["ProxyApiError"] = new JObject { ["ErrorMessage"] = message } };
        }
    }
}
