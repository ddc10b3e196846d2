/*
 * Tests the profile endpoints: the menu and action lists, insert, update and delete of a profile,
 * and three refusals. Create, which RoleTests also uses, sends the (menu, action) pairs as the
 * body and the id and name in the query. It then finds the new id by name in the profile summary,
 * so callers must pass a unique name.
 */
using System.Net;
using System.Net.Http.Json;
using Newtonsoft.Json.Linq;

namespace Ixtenex.Security.WebApi.Tests;

[Collection(nameof(SecurityApi))]
public class ProfileTests(SecurityApi api)
{
    /// <summary>
    /// Adds a profile with the given menu actions and answers its id, read from the profile summary.
    /// </summary>
    public static async Task<int> Create(HttpClient client, string name, params (int Menu, int Action)[] actions)
    {
        // profileId=0 selects an insert. Each tuple becomes an object with iMenu and iAction. The
        // name is interpolated unescaped, so it should hold only URL-safe characters, as the
        // GUID-based names do.
        var response = await client.PostAsJsonAsync($"/Profile/UpsertProfile?profileId=0&profileName={name}", actions.Select(a => new { iMenu = a.Menu, iAction = a.Action }));
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        var summary = (await SecurityApi.Json(await client.GetAsync("/Profile/GetProfileSummary")))["result"]!;
        // Single throws if the summary holds no profile, or several profiles, with that name.
        return (int)summary.Single(p => (string?)p["sProfileName"] == name)["iId"]!;
    }

    [Fact]
    public async Task GetMenuData_and_GetActions_list_the_screens_and_their_actions()
    {
        var client = await api.AdminClient();

        var menus = (await SecurityApi.Json(await client.GetAsync("/Profile/GetMenuData")))["result"]!;
        var actions = (await SecurityApi.Json(await client.GetAsync("/Profile/GetActions?menuId=2")))["result"]!;

        Assert.Contains(menus, m => (string?)m["sName"] == "Users" && (int)m["iParentId"]! == 1);
        // The actions of menu 2 are expected in exactly this order.
        Assert.Equal(["View", "Add", "Edit", "Delete"], actions.Select(a => (string?)a["sAction"]));
    }

    [Fact]
    public async Task UpsertProfile_inserts_updates_and_DeleteProfile_deletes_it()
    {
        var client = await api.AdminClient();
        // [..12] keeps the first 12 hex digits of the GUID, so the name is 19 characters long.
        string name = "Profile" + Guid.NewGuid().ToString("N")[..12];
        // Three menu-action pairs are given, so table1 of the details is expected to hold 3 rows.
        int id = await Create(client, name, (2, 1), (2, 2), (6, 1));
        async Task<JToken> Details() => (await SecurityApi.Json(await client.GetAsync($"/Profile/GetProfileDetails?profileId={id}")))["result"]!;
        var inserted = await Details();

        // The update replaces the whole action list. After posting only (4, 3), table1 is expected
        // to hold one row whose action is "Edit", and the name gains an "x".
        var updated = await client.PostAsJsonAsync($"/Profile/UpsertProfile?profileId={id}&profileName={name}x", new[] { new { iMenu = 4, iAction = 3 } });
        var afterUpdate = await Details();

        Assert.Equal(3, inserted["table1"]!.Count());
        Assert.Equal("Updated Successfully", (string?)(await SecurityApi.Json(updated))["message"]);
        Assert.Equal(name + "x", (string?)afterUpdate["table"]![0]!["sProfileName"]);
        Assert.Equal("Edit", (string?)Assert.Single(afterUpdate["table1"]!)["sAction"]);
        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/Profile/DeleteProfile?profileId={id}")).StatusCode);
        // A second delete of the same id is expected to give 404 because the row is gone.
        Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync($"/Profile/DeleteProfile?profileId={id}")).StatusCode);
    }

    [Fact]
    public async Task UpsertProfile_with_a_taken_name_is_a_conflict()
    {
        var client = await api.AdminClient();

        // "Administrator" is expected to exist already in the setup data, so inserting that name
        // conflicts.
        var response = await client.PostAsJsonAsync("/Profile/UpsertProfile?profileId=0&profileName=Administrator", Array.Empty<object>());

        Assert.Equal(HttpStatusCode.Conflict, response.StatusCode);
    }

    [Fact]
    public async Task UpsertProfile_with_a_name_too_long_to_save_fails()
    {
        var client = await api.AdminClient();
        // The name is 101 characters long. The test expects 400 and no profile of that name
        // afterwards, so the name is refused rather than stored cut short.
        var name = new string('P', 101);

        var response = await client.PostAsJsonAsync($"/Profile/UpsertProfile?profileId=0&profileName={name}", Array.Empty<object>());

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.DoesNotContain((await SecurityApi.Json(await client.GetAsync("/Profile/GetProfileSummary")))["result"]!, p => (string?)p["sProfileName"] == name);
    }

    [Fact]
    public async Task UpsertProfile_of_an_unknown_profile_fails()
    {
        var client = await api.AdminClient();

        // int.MaxValue serves as a profile id that no row is expected to have.
        var response = await client.PostAsJsonAsync($"/Profile/UpsertProfile?profileId={int.MaxValue}&profileName=Unknown", Array.Empty<object>());

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
    }
}
