// Stands in for the Focus ERP posting endpoints (FocusPosting:IPAddress, as 002's
// Services/BackgroundApiCaller.cs calls them): each posting is appended as one JSON line to
// postings.jsonl in the postings folder and answered with the status object the caller reads.
using System.Text.Json;

namespace Stubs.Services;

public static class FocusPosting
{
    private static readonly SemaphoreSlim Gate = new(1, 1);

    public static void MapFocusPosting(this WebApplication app, string folder)
    {
        var file = Path.Combine(folder, "postings.jsonl");
        foreach (var route in new[] { "quantum/posttofocusquantumtransactions", "quantum/deleteinfocusquantumtransaction", "gsg/posttofocusgsgtransactions" })
        {
            app.MapPost(route, async (HttpRequest request) =>
            {
                var line = JsonSerializer.Serialize(new
                {
                    time = DateTime.UtcNow,
                    route,
                    query = request.Query.ToDictionary(q => q.Key, q => q.Value.ToString()),
                    bearer = request.Headers.Authorization.ToString().StartsWith("Bearer ", StringComparison.Ordinal)
                });
                await Gate.WaitAsync();
                try { await File.AppendAllTextAsync(file, line + Environment.NewLine); }
                finally { Gate.Release(); }
                return Results.Ok(new { status = "Success", message = $"Recorded {route} for transaction {request.Query["transId"]}." });
            });
        }
    }
}
