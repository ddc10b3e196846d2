using System.Net.Http.Headers;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json.Linq;

namespace Ixtenex.Security.WebApi.Tests;

/// <summary>
/// The service as Program.cs starts it, on the IxtenexSecurity database that stubs/mariadb/setup loaded.
/// </summary>
public class SecurityApi : WebApplicationFactory<Program>
{
    public static async Task<JObject> Json(HttpResponseMessage response) => JObject.Parse(await response.Content.ReadAsStringAsync());

    public static Task<HttpResponseMessage> Login(HttpClient client, string password = "Admin@123") =>
        client.PostAsJsonAsync("/Login/login", new { Username = "admin", Password = password, Database = "IxtenexSecurity" });

    /// <summary>
    /// A client that carries the administrator's access token.
    /// </summary>
    public async Task<HttpClient> AdminClient()
    {
        var client = CreateClient();
        var tokens = (await Json(await Login(client)))["data"]!;
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string?)tokens["accessToken"]);
        return client;
    }
}

[CollectionDefinition(nameof(SecurityApi))]
public class SecurityApiCollection : ICollectionFixture<SecurityApi>;
