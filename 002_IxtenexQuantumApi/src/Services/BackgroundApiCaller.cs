/*
 * Sends POST requests to an external integration service whose base address comes from the
 * configuration key FocusPosting:IPAddress, passing the identifiers as query-string parameters
 * with an empty JSON body and a bearer token. The two posting methods await the reply, turn a
 * non-success status into a fixed failure pair, and otherwise return the "status" and "message"
 * fields of the JSON reply. They log and rethrow exceptions. The delete method starts its request
 * on a background task and returns at once, so its outcome appears only in the logs.
 */
using System.Net.Http.Json;
using System.Text;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace Ixtenex.Quantum.Api.Services;

public class BackgroundApiCaller(
    IHttpClientFactory httpClientFactory,
    IConfiguration configuration,
    ILogger<BackgroundApiCaller> logger) : IBackgroundApiCaller
{
    private readonly IHttpClientFactory _httpClientFactory = httpClientFactory;
    private readonly IConfiguration _configuration = configuration;
    private readonly ILogger<BackgroundApiCaller> _logger = logger;

    public async Task<(string, string)> TriggerFocusPostingForResponse(int transId, int docType, int be,  string token)
    {
        try
        {
            string baseUrl = _configuration["FocusPosting:IPAddress"];
            string endpoint = $"quantum/posttofocusquantumtransactions?transId={transId}&docType={docType}&be={be}";
            // The endpoint has no leading slash, so it resolves relative to the base: a base
            // ending in "/api/" keeps "api" and appends the endpoint, while a base ending in
            // "/api" without the slash would have "api" replaced.
            var fullUrl = new Uri(new Uri(baseUrl), endpoint);
            // A client is created per call from the factory, so the Authorization header set below
            // applies only to this client instance.
            var client = _httpClientFactory.CreateClient();
            var request = new HttpRequestMessage(HttpMethod.Post, fullUrl)
            {
                Content = new StringContent("{}", Encoding.UTF8, "application/json")
            };
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            var response = await client.SendAsync(request);
            _logger.LogInformation($"Sent request to {fullUrl} with status code {response.StatusCode}");
            if (!response.IsSuccessStatusCode)
            {
                // The reply body is not read on failure; the caller gets this fixed text, which
                // assumes the local save has already succeeded.
                return ("Failure", "Saved Successfully. But failed Posting to Focus.");
            }
            var resultContent = await response.Content.ReadAsStringAsync();
            // A body that is not a JSON object makes Parse throw, which the catch below logs and
            // rethrows.
            var json = JObject.Parse(resultContent);
            // A missing "status" or "message" key yields null in the returned tuple rather than an
            // error.
            var status = json["status"]?.ToString();
            var message = json["message"]?.ToString();
            return (status, message);
        }
        catch (Exception ex)
        {
            _logger.LogError($"Error occurred calling Integration API for Posting: {ex}");
            // The bare throw keeps the original stack trace for the caller after logging.
            throw;
        }
    }

    public void TriggerDeleteInFocus(int transId, int docType, int be, string token)
    {
        // The task is discarded and never awaited, so this method returns before the request is
        // sent, and the caller cannot see its result or failures.
        _ = Task.Run(async () =>
        {
            try
            {
                string baseUrl = _configuration["FocusPosting:IPAddress"];
                string endpoint = $"quantum/deleteinfocusquantumtransaction?transId={transId}&docType={docType}&&be={be}";
            
                var client = _httpClientFactory.CreateClient();
                var request = new HttpRequestMessage(HttpMethod.Post, new Uri(new Uri(baseUrl), endpoint))
                {
                    Content = new StringContent("{}", Encoding.UTF8, "application/json")
                };
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
                // The response status is not checked; any reply counts as sent.
                await client.SendAsync(request);
                _logger.LogInformation($"Sent request to {new Uri(new Uri(baseUrl), endpoint)}");
            }
            catch (Exception ex)
            {
                // Exceptions stop here and are only logged, because nothing observes the discarded
                // task.
                _logger.LogError($"Error occured calling Integration API: {ex}");
            }
        });
    }

    //Posting to Focus - GSG
    public async Task<(string, string)> TriggerFocusPostingForGsg(int transId, int docType, int be, int countryId, string token)
    {
        try
        {
            string baseUrl = _configuration["FocusPosting:IPAddress"];
            // Same flow as the quantum posting above, but the request goes to the gsg path with an
            // extra countryId parameter.
            string endpoint = $"gsg/posttofocusgsgtransactions?transId={transId}&docType={docType}&be={be}&countryId={countryId}";
            var fullUrl = new Uri(new Uri(baseUrl), endpoint);
            var client = _httpClientFactory.CreateClient();
            var request = new HttpRequestMessage(HttpMethod.Post, fullUrl)
            {
                Content = new StringContent("{}", Encoding.UTF8, "application/json")
            };
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            var response = await client.SendAsync(request);
            _logger.LogInformation($"Sent request to {fullUrl} with status code {response.StatusCode}");
            if (!response.IsSuccessStatusCode)
            {
                return ("Failure", "Saved Successfully. But failed Posting to Focus.");
            }
            var resultContent = await response.Content.ReadAsStringAsync();
            var json = JObject.Parse(resultContent);
            var status = json["status"]?.ToString();
            var message = json["message"]?.ToString();
            return (status, message);
        }
        catch (Exception ex)
        {
            _logger.LogError($"Error occurred calling Integration API for Posting: {ex}");
            throw;
        }
    }
}
