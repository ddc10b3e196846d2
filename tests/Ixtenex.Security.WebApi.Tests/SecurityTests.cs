/*
 * Tests token renewal: a login's refresh token is exchanged for a new pair whose access token is
 * then used. An access token, or an expired refresh token, passed in its place is refused. The
 * expired token is made locally with the service's own TokenKey from AuthenticationSettings and
 * signed with HMAC-SHA256, so its signature should verify and the refusal must come from its
 * lifetime.
 */
using System.Net;
using System.Net.Http.Headers;
using Ixtenex.Security.WebApi.Models;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace Ixtenex.Security.WebApi.Tests;

[Collection(nameof(SecurityApi))]
public class SecurityTests(SecurityApi api)
{
    [Fact]
    public async Task RegenerateTokens_gives_a_new_pair_for_the_refresh_token_of_a_login()
    {
        var client = api.CreateClient();
        var login = (await SecurityApi.Json(await SecurityApi.Login(client)))["data"]!;

        // The query parameter is spelled refershToken, as the route reads it. The token from the
        // login reply is interpolated unescaped.
        var tokens = await SecurityApi.Json(await client.GetAsync($"/Security/RegenerateTokens?refershToken={login["refreshToken"]}"));
        // The login's access token is never set on this client, so the 200 below depends on the
        // renewed access token.
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string?)tokens["accessToken"]);

        Assert.False(string.IsNullOrEmpty((string?)tokens["refreshToken"]));
        // The reply is expected to include a non-empty new refresh token as well.
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/Users/GetRoles")).StatusCode);
    }

    [Fact]
    public async Task RegenerateTokens_refuses_an_access_token_and_an_expired_token()
    {
        var client = api.CreateClient();
        var access = (string?)(await SecurityApi.Json(await SecurityApi.Login(client)))["data"]!["accessToken"];
        var key = api.Services.GetRequiredService<IOptions<AuthenticationSettings>>().Value.TokenKey;
        // NotBefore is 10 minutes ago and Expires is 5 minutes ago, so the whole validity window
        // lies in the past.
        var expired = new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
        {
            Claims = new Dictionary<string, object> { ["TokenType"] = "Refresh" },
            NotBefore = DateTime.UtcNow.AddMinutes(-10),
            Expires = DateTime.UtcNow.AddMinutes(-5),
            SigningCredentials = new SigningCredentials(new SymmetricSecurityKey(System.Text.Encoding.UTF8.GetBytes(key)), SecurityAlgorithms.HmacSha256)
        });

        var byAccess = await client.GetAsync($"/Security/RegenerateTokens?refershToken={access}");
        var byExpired = await client.GetAsync($"/Security/RegenerateTokens?refershToken={expired}");

        // Both refusals are expected as 500, with the reason in the "detail" field of the reply.
        Assert.Equal(HttpStatusCode.InternalServerError, byAccess.StatusCode);
        Assert.Contains("Not a refresh token", (string?)(await SecurityApi.Json(byAccess))["detail"]);
        Assert.Equal(HttpStatusCode.InternalServerError, byExpired.StatusCode);
        Assert.Contains("expired", (string?)(await SecurityApi.Json(byExpired))["detail"]);
    }
}
