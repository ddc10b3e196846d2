/*
 * Tests the /Users endpoints, whose insert reply carries the new id in result[0].iId. The tests
 * cover insert and update of one user, a phone clash, bulk deletion that skips the caller, and
 * refusal of an unknown id. Bodies come from NewUser.Body with role 1, which the summary is
 * expected to name Administrator.
 */
using System.Net;
using System.Net.Http.Json;

namespace Ixtenex.Security.WebApi.Tests;

[Collection(nameof(SecurityApi))]
public class UsersTests(SecurityApi api)
{
    [Fact]
    public async Task UpsertUser_inserts_and_updates_a_user_that_the_summary_and_details_show()
    {
        var client = await api.AdminClient();
        var user = NewUser.Body();

        var inserted = await SecurityApi.Json(await client.PostAsJsonAsync("/Users/UpsertUser", user));
        int id = (int)inserted["result"]![0]!["iId"]!;
        // The update reuses the body with the new id, a changed user name and a new password. The
        // login below succeeds only if the new password was stored, with the user name serving as
        // the login name.
        var updated = await SecurityApi.Json(await client.PostAsJsonAsync("/Users/UpsertUser", user with { Id = id, UserName = user.UserName + "x", Password = "Changed@2" }));
        var details = (await SecurityApi.Json(await client.GetAsync($"/Users/GetUserDetails?userId={id}")))["result"]![0]!;
        var summary = (await SecurityApi.Json(await client.GetAsync("/Users/GetUserSummary")))["result"]!;

        Assert.Equal("User Inserted", (string?)inserted["message"]);
        Assert.Equal("User Updated", (string?)updated["message"]);
        Assert.Equal(user.UserName + "x", (string?)details["sUserName"]);
        // The details are expected to carry no sPassword member at all.
        Assert.Null(details["sPassword"]);
        Assert.Equal(HttpStatusCode.OK, (await client.PostAsJsonAsync("/Login/login", new { Username = user.UserName + "x", Password = "Changed@2", Database = "IxtenexSecurity" })).StatusCode);
        Assert.Contains(summary, u => (int)u["iId"]! == id && (string?)u["sRoleName"] == "Administrator");
        // User 1, the admin this client logged in as, is also expected in the summary.
        Assert.Contains(summary, u => (int)u["iId"]! == 1);
    }

    [Fact]
    public async Task UpsertUser_with_a_taken_phone_is_a_conflict()
    {
        var client = await api.AdminClient();
        var user = NewUser.Body();
        await client.PostAsJsonAsync("/Users/UpsertUser", user);

        var again = await client.PostAsJsonAsync("/Users/UpsertUser", NewUser.Body() with { PhoneNumber = user.PhoneNumber });

        Assert.Equal(HttpStatusCode.Conflict, again.StatusCode);
    }

    [Fact]
    public async Task DeleteUser_deletes_the_listed_users_but_not_oneself()
    {
        var client = await api.AdminClient();
        var ids = new List<int>();
        foreach (var user in new[] { NewUser.Body(), NewUser.Body() })
            ids.Add((int)(await SecurityApi.Json(await client.PostAsJsonAsync("/Users/UpsertUser", user)))["result"]![0]!["iId"]!);

        // The list holds the two new ids plus 1, the caller's own id. The caller is expected to be
        // kept, and the message says so.
        var deleted = await SecurityApi.Json(await client.DeleteAsync($"/Users/DeleteUser?userId={ids[0]},{ids[1]},1"));

        Assert.Equal("Deleted user(s) successfully except current user (you)", (string?)deleted["message"]);
        // A user from the list is gone.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/Users/GetUserDetails?userId={ids[1]}")).StatusCode);
        // The caller's own user still exists.
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/Users/GetUserDetails?userId=1")).StatusCode);
    }

    [Fact]
    public async Task DeleteUser_of_an_unknown_user_is_refused()
    {
        var client = await api.AdminClient();

        // An unknown id is expected to give 409 here, not 404.
        var response = await client.DeleteAsync($"/Users/DeleteUser?userId={int.MaxValue}");

        Assert.Equal(HttpStatusCode.Conflict, response.StatusCode);
    }
}
