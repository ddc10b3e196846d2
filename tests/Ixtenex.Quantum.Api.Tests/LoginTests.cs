/*
 * Tests of the login endpoints against the service as Program.cs starts it: company lookup, login,
 * logout, validation of the request, and renewal of the token pair. Every test goes through the
 * shared QuantumApi host and the admin login the database seed provides. The last test signs its
 * own expired refresh token with the key the service reads from configuration, so expiry is the
 * only reason it can be refused.
 */
using System.Net;
using System.Net.Http.Json;
using System.Security.Claims;
using Ixtenex.Service.Common.Authentication;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace Ixtenex.Quantum.Api.Tests;

/// <summary>
/// The collection shares one QuantumApi instance with every class marked with the same name, and
/// xUnit does not run those classes in parallel.
/// </summary>
[Collection(nameof(QuantumApi))]
public class LoginTests(QuantumApi api)
{
    [Fact]
    public async Task GetCompany_lists_the_company_of_a_login_name()
    {
        // The lookup is anonymous and keyed only by login name; the first company listed for admin
        // is expected to be entity 1.
        var body = await QuantumApi.Json(await api.CreateClient().GetAsync("/Login/GetCompany?userName=admin"));

        Assert.Equal("Ixtenex Quantum", (string?)body["Response"]![0]!["Company"]);
        Assert.Equal(1, (int)body["Response"]![0]!["EntityId"]!);
    }

    [Fact]
    public async Task Login_answers_a_token_that_authorized_endpoints_accept()
    {
        var body = await QuantumApi.Json(await QuantumApi.Login(api.CreateClient()));
        Assert.Equal("admin", (string?)body["Response"]!["Data"]![0]!["LoginName"]);

        // Logout is [Authorize]: with the token it records the logout of the device, new or known.
        var client = await api.AuthorizedClient();
        // A fresh device token per run shows that logout succeeds even for a device with no
        // earlier row.
        var response = await client.DeleteAsync($"/Login/Logout?deviceToken=device-{Guid.NewGuid():N}");
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("Logged out successfully", (string?)(await QuantumApi.Json(response))["Message"]);
        // An empty deviceToken is answered with a message rather than a logout.
        Assert.Equal("DeviceToken Required", (string?)(await QuantumApi.Json(await client.DeleteAsync("/Login/Logout?deviceToken=")))["Message"]);
        // The same call without an Authorization header fails authentication before the action
        // runs.
        Assert.Equal(HttpStatusCode.Unauthorized, (await api.CreateClient().DeleteAsync("/Login/Logout?deviceToken=unknown")).StatusCode);
    }

    [Fact]
    public async Task Login_with_a_wrong_password_is_a_bad_request()
    {
        var response = await QuantumApi.Login(api.CreateClient(), password: "wrong");

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
    }

    [Fact]
    public async Task An_invalid_request_is_answered_by_HandleModelValidation()
    {
        // EntityId and ChannelId are left out. EntityId then keeps its default of 0, which fails
        // its greater-than-zero rule, and the shared handler answers with code -5 and the rule's
        // message.
        var response = await api.CreateClient().PostAsJsonAsync("/Login/Login", new { LoginName = "admin", Password = "Admin@123" });

        var body = await QuantumApi.Json(response);
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Equal(-5, (int)body["Code"]!);
        Assert.Contains("EntityId must be greater than 0.", (string?)body["Message"]);
    }

    [Fact]
    public async Task RegenerateTokens_answers_a_new_pair()
    {
        var client = api.CreateClient();
        // The refresh token from a login is the only input the renewal needs; no Authorization
        // header is set.
        var refreshToken = (string?)(await QuantumApi.Json(await QuantumApi.Login(client)))["Response"]!["RefreshToken"];

        var body = await QuantumApi.Json(await client.GetAsync($"/Login/RegenerateTokens?refreshToken={refreshToken}"));

        Assert.False(string.IsNullOrEmpty((string?)body["Response"]!["AccessToken"]));
        Assert.False(string.IsNullOrEmpty((string?)body["Response"]!["RefreshToken"]));
    }

    [Fact]
    public async Task RegenerateTokens_without_a_refresh_token_is_a_bad_request()
    {
        var response = await api.CreateClient().GetAsync("/Login/RegenerateTokens?refreshToken=");

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        // An empty refresh token is refused with this message before any token is read.
        Assert.Equal("Please provide Refresh Token.", (string?)(await QuantumApi.Json(response))["Message"]);
    }

    [Fact]
    public async Task RegenerateTokens_refuses_an_expired_refresh_token()
    {
        var configuration = api.Services.GetRequiredService<IConfiguration>();
        // The claims match those the service expects in a refresh token: name, user id and
        // TokenType Refresh. IssuedAt and NotBefore are two hours back so they come before an
        // Expires already an hour past.
        var expired = new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
        {
            Claims = new Dictionary<string, object> { [ClaimTypes.Name] = "admin", [TokenService.UserIdClaim] = "1", ["TokenType"] = "Refresh" },
            IssuedAt = DateTime.UtcNow.AddHours(-2),
            NotBefore = DateTime.UtcNow.AddHours(-2),
            Expires = DateTime.UtcNow.AddHours(-1),
            SigningCredentials = new SigningCredentials(TokenService.SigningKey(configuration), SecurityAlgorithms.HmacSha256)
        });

        // A compact JWT uses only base64url characters and dots, so it can go into the query
        // string without escaping.
        var response = await api.CreateClient().GetAsync($"/Login/RegenerateTokens?refreshToken={expired}");

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Equal("Refresh token has expired", (string?)(await QuantumApi.Json(response))["Message"]);
    }
}
