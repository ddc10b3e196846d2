// Stands in for the client key service (GET ClientKey/GenerateEncryptedUniqueId, as 002's
// Clients/ClientKeyEnroller.cs calls it). That service issues licence keys, and this installation
// holds no licence, so it always refuses: no key is ever made. The refusal is {"message": ...},
// the error text ClientKeyEnroller reads.
namespace Stubs.Services;

public static class ClientKeyService
{
    public static void MapClientKey(this WebApplication app)
    {
        app.MapGet("ClientKey/GenerateEncryptedUniqueId", () =>
            Results.Json(new { message = "No client key is issued: this installation holds no licence." }, statusCode: StatusCodes.Status403Forbidden));
    }
}
