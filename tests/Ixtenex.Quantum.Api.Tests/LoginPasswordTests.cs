/*
 * Tests of password reset, licensed login and logout against the service, with the service's
 * outgoing HTTP calls answered by an in-process stub host. StandInsApi starts two hosts. The stub
 * host writes mails to an outbox folder and postings to a postings folder, both under one
 * temporary root. The API host sends every HttpClient it builds through the stub server's handler.
 * Tests seed rows through Sql, call the API through CreateClient, read the mails from Outbox, and
 * Dispose deletes the temporary root.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace Ixtenex.Quantum.Api.Tests;

/// <summary>
/// Service 002 whose outgoing calls (mail, client key, Focus posting) all reach stubs/Services,
/// started in-process with its outbox and postings in a folder of its own.
/// </summary>
public sealed class StandInsApi : IDisposable
{
    /// <summary>
    /// Each fixture gets its own temporary root, so the outbox holds only the mails sent by the
    /// tests of one class.
    /// </summary>
    private readonly string root = Directory.CreateTempSubdirectory("quantum-stand-ins-").FullName;
    private readonly WebApplicationFactory<Stubs.Services.Program> standIns = new();
    /// <summary>
    /// The plain API factory is kept so Dispose can release it; requests go to the derived factory
    /// in routed.
    /// </summary>
    private readonly WebApplicationFactory<Program> api = new();
    private readonly WebApplicationFactory<Program> routed;

    public StandInsApi()
    {
        // The stub host is told where to write through host settings: mails go to Outbox, and
        // postings go to a postings folder beside it.
        var services = standIns.WithWebHostBuilder(host => host
            .UseSetting("Outbox", Outbox).UseSetting("Postings", Path.Combine(root, "postings")));
        // ConfigureHttpClientDefaults applies to every client built by the API's
        // IHttpClientFactory. Each primary handler is therefore the stub test server's handler,
        // and no request leaves the process.
        routed = api.WithWebHostBuilder(host => host.ConfigureServices(s =>
            s.ConfigureHttpClientDefaults(client => client.ConfigurePrimaryHttpMessageHandler(() => services.Server.CreateHandler()))));
    }

    public HttpClient CreateClient() => routed.CreateClient();

    public string Outbox => Path.Combine(root, "outbox");

    /// <summary>
    /// The connection string comes from the routed API's configuration, so seeding writes to the
    /// same database the API reads.
    /// </summary>
    public Task Sql(string text, params (string Name, object? Value)[] values) => QuantumApi.Sql(routed.Services, text, values);

    /// <summary>
    /// Both hosts are disposed before the root is deleted; the recursive delete then removes the
    /// outbox and postings with all their files.
    /// </summary>
    public void Dispose()
    {
        api.Dispose();
        standIns.Dispose();
        Directory.Delete(root, true);
    }
}

/// <summary>
/// IClassFixture gives every test in this class one shared StandInsApi, so the outbox gathers mails
/// from all of them.
/// </summary>
public class LoginPasswordTests(StandInsApi standIns) : IClassFixture<StandInsApi>
{
    [Fact]
    public async Task ForgotPassword_mails_a_reset_link_whose_token_sets_the_password_that_Login_takes()
    {
        // ON DUPLICATE KEY UPDATE lets a rerun against the same database put back the old password
        // and address when the login already exists. The password is stored as the SQL SHA2-256 of
        // the plain text.
        await standIns.Sql("INSERT INTO t_s_User (LoginName, Password, UserName, Email) VALUES (@LoginName, SHA2(@Password, 256), 'Password Reset', @Email) "
            + "ON DUPLICATE KEY UPDATE Password = VALUES(Password), Email = VALUES(Email)",
            ("@LoginName", "pwreset"), ("@Password", "Old@123"), ("@Email", "pwreset@example.test"));
        var client = standIns.CreateClient();

        // The reset link the service mails is built on the Link value given here.
        var forgot = await client.PostAsJsonAsync("/Login/ForgotPassword", new { LoginName = "pwreset", Link = "http://127.0.0.1:4200/reset", EntityId = 1 });
        Assert.Equal(HttpStatusCode.Created, forgot.StatusCode);
        // Single both picks the mail sent to this address and fails if none or more than one was
        // written.
        var mail = Directory.GetFiles(standIns.Outbox).Select(File.ReadAllText).Single(text => text.StartsWith("To: pwreset@example.test"));
        Assert.Contains("Subject: Password reset", mail);
        // The token is taken as 64 upper-case hex characters after the query key; if nothing
        // matches, Value is an empty string and the reset below fails.
        var token = Regex.Match(mail, "reset-password\\?token=([0-9A-F]{64})").Groups[1].Value;

        // The same object is sent twice so that the second call reuses a spent token.
        var reset = new { Token = token, NewPassword = "New@456", EntityId = 1 };
        Assert.Equal(HttpStatusCode.Created, (await client.PostAsJsonAsync("/Login/ResetPassword", reset)).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await QuantumApi.Login(client, "pwreset", "New@456")).StatusCode);
        // The old password is refused once the reset has replaced it.
        Assert.Equal(HttpStatusCode.BadRequest, (await QuantumApi.Login(client, "pwreset", "Old@123")).StatusCode);
        // A link sets a password once.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsJsonAsync("/Login/ResetPassword", reset)).StatusCode);
    }

    [Fact]
    public async Task LicensedLogin_is_refused_by_the_client_key_service_and_gives_no_token()
    {
        // The stub answers the client key check with a refusal, and the API reports that as a 500
        // whose message holds the refusal text.
        var response = await standIns.CreateClient().PostAsJsonAsync("/Login/LicensedLogin", new { LoginName = "admin", Password = "Admin@123", EntityId = 1, ChannelId = 1 });

        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        var body = await QuantumApi.Json(response);
        Assert.Contains("no licence", (string?)body["Message"]);
        // Searching the whole serialized body makes sure no access token appears anywhere in it,
        // not only at the top level.
        Assert.DoesNotContain("AccessToken", body.ToString());
    }

    [Fact]
    public async Task Logout_closes_the_callers_device()
    {
        var device = Guid.NewGuid().ToString("N");
        // The device row is inserted for user 1 before login, so Logout closes a device the
        // database already knows.
        await standIns.Sql("INSERT INTO t_s_UserDevice (UserId, DeviceToken, ChannelId) VALUES (1, @DeviceToken, 1)", ("@DeviceToken", device));
        var client = standIns.CreateClient();
        var token = (string?)(await QuantumApi.Json(await QuantumApi.Login(client)))["Response"]!["AccessToken"];
        // Logout requires a bearer token, so the one from the login is put on the client.
        client.DefaultRequestHeaders.Authorization = new("Bearer", token);

        var response = await client.DeleteAsync($"/Login/Logout?deviceToken={device}");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("Logged out successfully", (string?)(await QuantumApi.Json(response))["Message"]);
    }
}
