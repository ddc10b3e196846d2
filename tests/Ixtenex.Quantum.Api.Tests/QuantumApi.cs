using System.Net.Http.Headers;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json.Linq;

namespace Ixtenex.Quantum.Api.Tests;

/// <summary>
/// Service 002 as Program.cs starts it, on the IxtenexQuantum database that stubs/mariadb/setup
/// loaded. Program is internal, so the factory is held rather than derived from.
/// </summary>
public sealed class QuantumApi : IDisposable
{
    private readonly WebApplicationFactory<Program> factory = new();

    public IServiceProvider Services => factory.Services;

    public HttpClient CreateClient() => factory.CreateClient();

    public static async Task<JObject> Json(HttpResponseMessage response) => JObject.Parse(await response.Content.ReadAsStringAsync());

    public static Task<HttpResponseMessage> Login(HttpClient client, string loginName = "admin", string password = "Admin@123") =>
        client.PostAsJsonAsync("/Login/Login", new { LoginName = loginName, Password = password, EntityId = 1, ChannelId = 1 });

    /// <summary>
    /// A client that carries the token of a login (the administrator's by default).
    /// </summary>
    public async Task<HttpClient> AuthorizedClient(string loginName = "admin", string password = "Admin@123")
    {
        var client = CreateClient();
        var tokens = (await Json(await Login(client, loginName, password)))["Response"]!;
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string?)tokens["AccessToken"]);
        return client;
    }

    public void Dispose() => factory.Dispose();
}

[CollectionDefinition(nameof(QuantumApi))]
public class QuantumApiCollection : ICollectionFixture<QuantumApi>;
