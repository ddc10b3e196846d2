/*
 * Fetches an encrypted unique id from the ClientKey endpoint through the inherited GetAsync
 * helper. It returns the service result unchanged when it carries data. When the data is null, it
 * digs a message out of the error payload and throws it.
 */
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Ixtenex.Service.Common.Clients;
using Ixtenex.Service.Common.Models;

namespace Ixtenex.Quantum.Api.Clients
{
    public class ClientKeyEnroller : BaseFacadeClient, IClientKeyEnroller
    {
        public ClientKeyEnroller(HttpClient httpClient, ILogger<ClientKeyEnroller> logger)
            : base(httpClient, logger)
        {
        }

        public async Task<ServiceResult<string>> GetEncryptedUniqueId()
        {
            var apiUrl = "ClientKey/GenerateEncryptedUniqueId";
            var response = await GetAsync<string>(apiUrl);

            if (response.Data == null)
            {
                // The error text is JSON whose ProxyApiError.ErrorMessage field is itself a JSON
                // string, so it is parsed a second time to reach its "message" field.
                var responseError = JObject.Parse(response.Error.ToString())["ProxyApiError"]?["ErrorMessage"]?.ToString();
                JObject responseErrorObject = JsonConvert.DeserializeObject<JObject>(responseError);
                string errorMessage = responseErrorObject?["message"]?.ToString();
                throw new Exception(errorMessage);
            }

            return response;

        }
    }
}
