/*
 * Builds notification emails from the rows of a stored-procedure response and sends them in one
 * batch through the mail notification client. EmailContent reads the HTML template named in
 * DocumentSettings and fills its placeholders for each row. It collects one SendMail for every row
 * that has at least one recipient. It returns a PartialSuccess response with false when there are
 * no rows, no usable recipients or a failed send, and returns (null, true) only after a successful
 * send.
 */
using Microsoft.Extensions.Options;
using Ixtenex.Quantum.Api.Clients;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Service.Common.ApiResponse;
using System.Data;

namespace Ixtenex.Quantum.Api.Services
{
    public class EmailService : IEmailService
    {
        private readonly DocumentSettings _documentSettings;

        private readonly IMailNotificationClient _mailNotificationClient;
        public EmailService(IOptions<DocumentSettings> documentSettings,IMailNotificationClient mailNotificationClient)
        {
            _mailNotificationClient = mailNotificationClient;
            _documentSettings = documentSettings.Value;
        }

        public async Task<(RepositoryResponse? repositoryResponse, bool isSent)> EmailContent(RepositoryResponse response)
        {
            // The response must be a ProcedureResponse whose Data is a DataTable. The loop reads
            // the UserName, EmailContent, EmailSubject, RecipientEmail, CC and BCC columns by
            // name, while Footer may be absent.
            var mailDetails = ((ProcedureResponse)response).Data as DataTable;

            if (mailDetails.Rows.Count <= 0) // No Email Found
            {
                return (RepositoryResponse.PartialSuccess("Request Processed successfully: " + "Email Details Not found", response.OutputId), false);
            }

            var emailTemplate = _documentSettings.EmailTemplate;
            // The template file is read from disk on every call, and every row fills the same
            // text.
            var htmlTemplate = await File.ReadAllTextAsync(emailTemplate);

            var sendEmails = new List<SendMail>();

            foreach (DataRow row in mailDetails.Rows)
            {
                var username = string.IsNullOrWhiteSpace(row["UserName"]?.ToString()) ? "" : row["UserName"].ToString();
                var notificationMessage = row["EmailContent"]?.ToString();
                var subject = row["EmailSubject"]?.ToString();
                var footer = row.Table.Columns.Contains("Footer") && !string.IsNullOrWhiteSpace(row["Footer"]?.ToString()) ? row["Footer"].ToString() : "";

                var body = htmlTemplate
                    .Replace("{{Title}}", subject)
                    .Replace("{{UserName}}", username)
                    .Replace("{{NotificationMessage}}", notificationMessage)
                    .Replace("{{Footer}}", footer);

                // A row whose RecipientEmail splits to nothing is skipped without error, so a
                // table holding only such rows ends in the failure below.
                var toList = SplitEmails(row["RecipientEmail"]?.ToString());

                if (toList.Count == 0)
                    continue;

                var email = new SendMail
                {
                    To = SplitEmails(row["RecipientEmail"]?.ToString()),
                    Cc = SplitEmails(row["CC"]?.ToString()),
                    Bcc = SplitEmails(row["BCC"]?.ToString()),
                    Subject = subject,
                    Body = body
                };

                sendEmails.Add(email);
            }

            if (sendEmails.Count == 0)
            {
                return ((RepositoryResponse.PartialSuccess("Request Processed successfully: " + "Preparing Mail details Failed", response.OutputId)), false);
            }

            // All prepared messages go out in a single request, so one failed send reports failure
            // for every row.
            var sendEmailResult = await _mailNotificationClient.SendEmail(new EmailModel
            {
                SendMail = sendEmails
            });

            if (!sendEmailResult.Success)
            {
                return ((RepositoryResponse.PartialSuccess("Request Processed successfully: " + "Sending Email Failed", response.OutputId)), false);
            }
            return (null, true);

            // Splits on semicolons and trims each entry, so "a ; b;" gives [a, b] and null gives
            // an empty list. Trimming happens after empty entries are removed, so a segment of
            // only spaces stays as an empty string.
            static List<string> SplitEmails(string? emails) =>
           emails?.Split(';', StringSplitOptions.RemoveEmptyEntries)
                  .Select(e => e.Trim())
                  .ToList() ?? new List<string>();
        }
    }
}
