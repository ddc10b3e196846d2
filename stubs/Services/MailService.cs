// Stands in for the mail notification service (POST Mail/SendMail, multipart, as 002's
// Clients/MailNotificationClient.cs sends it): instead of sending, each mail is written to the
// outbox folder as one .eml file (To, Cc, Bcc, Subject, attachment names, HTML body).
using System.Text;
using System.Text.RegularExpressions;

namespace Stubs.Services;

public static partial class MailService
{
    [GeneratedRegex(@"^SendMail\[(\d+)\]\.(\w+)(?:\[(\d+)\])?$")]
    private static partial Regex FieldName();

    public static void MapMail(this WebApplication app, string outbox)
    {
        app.MapPost("Mail/SendMail", async (HttpRequest request) =>
        {
            if (!request.HasFormContentType)
                return Results.BadRequest(new { message = "Expected multipart form data." });
            var form = await request.ReadFormAsync();
            // SendMail[n].Field[i] (or SendMail[n].Attachments, one part a file): mail n, in the order of i.
            var mails = form.SelectMany(field => field.Value.Select(value => (Name: field.Key, Value: value ?? "")))
                .Concat(form.Files.Select(file => (Name: file.Name, Value: file.FileName)))
                .Select(part => (Match: FieldName().Match(part.Name), part.Value))
                .Where(part => part.Match.Success)
                .OrderBy(part => int.Parse(part.Match.Groups[3].Success ? part.Match.Groups[3].Value : "0"))
                .GroupBy(part => int.Parse(part.Match.Groups[1].Value))
                .OrderBy(mail => mail.Key)
                .Select(mail => mail.ToLookup(part => part.Match.Groups[2].Value, part => part.Value))
                .ToList();
            if (mails.Count == 0 || mails.Any(mail => !mail.Contains("To")))
                return Results.BadRequest(new { message = "Every mail needs at least one recipient." });

            foreach (var mail in mails)
            {
                string Header(string key) => string.Join(", ", mail[key]);
                var text = new StringBuilder()
                    .Append("To: ").AppendLine(Header("To"))
                    .Append("Cc: ").AppendLine(Header("Cc"))
                    .Append("Bcc: ").AppendLine(Header("Bcc"))
                    .Append("Subject: ").AppendLine(Header("Subject"))
                    .Append("X-Attachments: ").AppendLine(Header("Attachments"))
                    .AppendLine("Content-Type: text/html; charset=utf-8")
                    .AppendLine()
                    .Append(string.Concat(mail["Body"]));
                var file = Path.Combine(outbox, $"{DateTime.UtcNow:yyyyMMdd-HHmmssfff}-{Guid.NewGuid():N}.eml");
                await File.WriteAllTextAsync(file, text.ToString());
                app.Logger.LogInformation("Mail to {To} written to {File}", Header("To"), file);
            }
            return Results.Ok($"{mails.Count} mail(s) accepted.");
        });
    }
}
