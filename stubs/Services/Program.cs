// Stands in for the outside services that service 002 calls: the mail notification service
// (MailService.cs), the client key service (ClientKeyService.cs) and the Focus ERP posting
// endpoints (FocusPosting.cs). Folders "Outbox" and "Postings" are settings, relative to the content root.
namespace Stubs.Services;

public class Program
{
    public static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var app = builder.Build();
        app.MapMail(Folder(app, "Outbox"));
        app.MapClientKey();
        app.MapFocusPosting(Folder(app, "Postings"));
        app.Run();
    }

    private static string Folder(WebApplication app, string setting) =>
        Directory.CreateDirectory(Path.Combine(app.Environment.ContentRootPath, app.Configuration[setting] ?? setting.ToLowerInvariant())).FullName;
}
