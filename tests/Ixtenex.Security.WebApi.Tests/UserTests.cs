/*
 * Tests the /User endpoints: upsert and insert with their duplicate checks, both user lists,
 * channel-dependent password hashing, and the paged user cache. NewUser.Body, which RoleTests and
 * UsersTests also use, builds a body from a fresh GUID suffix and a random ten-digit phone number,
 * so clashes with rows of earlier runs are unlikely. A with expression copies a body to reuse just
 * one field of another user.
 */
using System.Net;
using System.Net.Http.Json;
using Newtonsoft.Json.Linq;

namespace Ixtenex.Security.WebApi.Tests;

[Collection(nameof(SecurityApi))]
public class UserTests(SecurityApi api)
{
    [Fact]
    public async Task UpsertUser_adds_users_that_GetUsers_and_GetUserData_list()
    {
        var client = await api.AdminClient();
        var (first, second) = (NewUser.Body(), NewUser.Body());

        Assert.Equal(HttpStatusCode.Created, (await client.PostAsJsonAsync("/User/UpsertUser", first)).StatusCode);
        Assert.Equal(HttpStatusCode.Created, (await client.PostAsJsonAsync("/User/UpsertUser", second)).StatusCode);

        var users = (await SecurityApi.Json(await client.GetAsync("/User/GetUsers")))["result"]!;
        var data = (await SecurityApi.Json(await client.GetAsync("/User/GetUserData")))["result"]!;
        Assert.Contains(users, u => (string?)u["sUserName"] == first.UserName);
        Assert.Contains(data, u => (string?)u["sUserName"] == second.UserName && (string?)u["sEmail"] == second.Email);
    }

    [Fact]
    public async Task UpsertUser_with_a_taken_login_name_is_a_conflict()
    {
        var client = await api.AdminClient();
        var user = NewUser.Body();
        await client.PostAsJsonAsync("/User/UpsertUser", user);

        // A fresh body that shares only the login name with the first user, so the login name
        // alone causes the clash.
        var again = await client.PostAsJsonAsync("/User/UpsertUser", NewUser.Body() with { LoginName = user.LoginName });

        Assert.Equal(HttpStatusCode.Conflict, again.StatusCode);
    }

    [Fact]
    public async Task InsertUser_answers_the_new_id_and_refuses_a_taken_email_or_phone()
    {
        var client = await api.AdminClient();
        var user = NewUser.Body();

        var created = await client.PostAsJsonAsync("/User/InsertUser", user);
        // Only the email of the first user is reused here.
        var email = await client.PostAsJsonAsync("/User/InsertUser", NewUser.Body() with { Email = user.Email });
        // Only the phone of the first user is reused here; each refusal is expected with its own
        // message.
        var phone = await client.PostAsJsonAsync("/User/InsertUser", NewUser.Body() with { PhoneNumber = user.PhoneNumber });

        Assert.Equal(HttpStatusCode.Created, created.StatusCode);
        // Id 1 already belongs to a user in the setup data (other tests read userId=1), so a new
        // id is expected above 1.
        Assert.True((int)(await SecurityApi.Json(created))["result"]![0]!["iId"]! > 1);
        Assert.Equal("Email already exists", (string?)(await SecurityApi.Json(email))["message"]);
        Assert.Equal("Mobile Number exists", (string?)(await SecurityApi.Json(phone))["message"]);
    }

    [Fact]
    public async Task HashPassword_depends_on_the_channel()
    {
        var client = api.CreateClient();

        var one = await client.GetStringAsync("/User/HashPassword?password=Secret@1&channelId=1");
        var two = await client.GetStringAsync("/User/HashPassword?password=Secret@1&channelId=2");

        // The hash is expected as exactly 64 lowercase hex digits, that is 256 bits.
        Assert.Matches("^[0-9a-f]{64}$", one);
        // The same password under another channel must give a different hash.
        Assert.NotEqual(one, two);
    }

    [Fact]
    public async Task GetUsersFromCache_pages_the_cached_list_until_a_refresh()
    {
        var client = await api.AdminClient();
        // Page gets the "result" array for one refresh flag, page number and page size. A size of
        // 100000 puts the whole list on one page.
        async Task<JArray> Page(bool refresh, int page, int size) => (JArray)(await SecurityApi.Json(
            await client.GetAsync($"/User/GetUsersFromCache?refreshFlag={refresh}&pageNumber={page}&pageSize={size}")))["result"]!;
        await client.PostAsJsonAsync("/User/UpsertUser", NewUser.Body());
        // A refresh here reloads the cache, which then holds the user just added plus at least the
        // setup user.
        var all = await Page(true, 1, 100000);
        var late = NewUser.Body();
        await client.PostAsJsonAsync("/User/UpsertUser", late);

        // Page 2 of size 1 must equal element 1 of the full list, so pages are numbered from 1 and
        // page p of size s starts at element (p - 1) * s.
        Assert.Equal(all[1].ToString(), Assert.Single(await Page(false, 2, 1)).ToString());
        // A user added after the last refresh is absent while the cache is not refreshed.
        Assert.DoesNotContain(await Page(false, 1, 100000), u => (string?)u["sUserName"] == late.UserName);
        // The same user appears once the cache is refreshed.
        Assert.Contains(await Page(true, 1, 100000), u => (string?)u["sUserName"] == late.UserName);
    }
}

/// <summary>
/// A UserRequest body with names, email and phone that no earlier run has used.
/// </summary>
public record NewUser(int Id, string LoginName, string UserName, string Password, string PhoneNumber, string Email, int Role, bool IsWebUser)
{
    public static NewUser Body(int role = 1)
    {
        var suffix = Guid.NewGuid().ToString("N")[..12];
        // NextInt64 excludes its upper bound, so the phone lies between 1000000000 and 9999999998
        // and always has ten digits. The password is the same for every body.
        return new(0, "l" + suffix, "u" + suffix, "Secret@1", Random.Shared.NextInt64(1_000_000_000, 9_999_999_999).ToString(), $"{suffix}@ixtenex.com", role, true);
    }
}
