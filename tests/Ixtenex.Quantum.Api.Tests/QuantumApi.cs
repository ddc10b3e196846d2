using System.Net.Http.Headers;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;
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

    /// <summary>
    /// Runs SQL on the service's database with the named values bound; answers the first cell.
    /// </summary>
    public static async Task<object?> Sql(IServiceProvider services, string text, params (string Name, object? Value)[] values)
    {
        await using var connection = new MySqlConnection(services.GetRequiredService<IConfiguration>().GetConnectionString("DefaultDBConnection"));
        await connection.OpenAsync();
        var command = new MySqlCommand(text, connection);
        foreach (var (name, value) in values)
            command.Parameters.AddWithValue(name, value ?? DBNull.Value);
        return await command.ExecuteScalarAsync();
    }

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
