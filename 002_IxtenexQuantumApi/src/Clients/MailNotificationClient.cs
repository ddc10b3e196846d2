/*
 * Sends one or more emails by flattening an email model into a multipart form and posting it to
 * the Mail/SendMail route through the base facade client's form-data helper. Each message's
 * subject, body, To, Cc and Bcc addresses and attachments become form parts whose names carry
 * indexes, so the receiving side can rebuild the nested lists. The posted result is returned to
 * the caller as it arrives.
 */
using System.ComponentModel.DataAnnotations;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Service.Common.Clients;
using Ixtenex.Service.Common.Models;

namespace Ixtenex.Quantum.Api.Clients
{
    public class MailNotificationClient : BaseFacadeClient, IMailNotificationClient
    {
        public MailNotificationClient(HttpClient httpClient, ILogger<MailNotificationClient> logger) : base(httpClient, logger) { }

        public async Task<ServiceResult<string>> SendEmail(EmailModel requestModel)
        {
            var form = new MultipartFormDataContent();

            // Part names follow the pattern SendMail[n].Field. For example, the second message's
            // first Cc address is sent as SendMail[1].Cc[0].
            for (var mailIndex = 0; mailIndex < requestModel.SendMail.Count; mailIndex++)
            {
                var item = requestModel.SendMail[mailIndex];

                form.Add(new StringContent(item.Subject), $"SendMail[{mailIndex}].Subject");
                form.Add(new StringContent(item.Body), $"SendMail[{mailIndex}].Body");
                // Null recipient lists are skipped, so a message may send no To, Cc or Bcc parts
                // at all.
                if (item.To != null)
                {
                    for (var i = 0; i < item.To.Count; i++)
                    {
                        form.Add(new StringContent(item.To[i]),
                           $"SendMail[{mailIndex}].To[{i}]");
                    }
                }
                if (item.Cc != null)
                {
                    for (var i = 0; i < item.Cc.Count; i++)
                    {
                        form.Add(new StringContent(item.Cc[i]),
                           $"SendMail[{mailIndex}].Cc[{i}]");
                    }
                }

                if (item.Bcc != null)
                {
                    for (var i = 0; i < item.Bcc.Count; i++)
                    {
                        form.Add(new StringContent(item.Bcc[i]),
                           $"SendMail[{mailIndex}].Bcc[{i}]");
                    }
                }

                if (item.Attachments is not null)
                {
                    for (var i = 0; i < item.Attachments.Count; i++)
                    {
                        var file = item.Attachments[i];

                        // Each attachment is read fully into memory and its bytes are wrapped in a
                        // fresh stream, so the form's content no longer depends on the uploaded
                        // file's stream. The using statement disposes the copy buffer at the end
                        // of each loop pass.
                        using var memoryStream = new MemoryStream();
                        await file.CopyToAsync(memoryStream);

                        var fileBytes = memoryStream.ToArray();
                        var fileContent = new StreamContent(new MemoryStream(fileBytes));
                        fileContent.Headers.ContentType = new MediaTypeHeaderValue(file.ContentType);

                        // All attachments of one message share a single part name with no index
                        // and are told apart by their file names.
                        form.Add(fileContent, $"SendMail[{mailIndex}].Attachments", file.FileName);
                    }
                }
            }
            var apiUrl = $"Mail/SendMail";
            // The generic arguments give the type of content posted and the type expected in the
            // result's Data.
            var result = await PostFormDataAsync<MultipartFormDataContent, string>(form, apiUrl);

            if (result.Data == null)
            {
                var jsonString = JObject.Parse(result.Error.ToString())["ProxyApiError"]?["ErrorMessage"]?.ToString();
                var jsonObject = JsonConvert.DeserializeObject<JObject>(jsonString);
                var message = jsonObject?["message"]?.ToString();
            }

            // The result goes back unchanged, whether it carries data or an error.
            return result;
        }
    }
}
