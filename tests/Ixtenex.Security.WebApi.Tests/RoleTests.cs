/*
 * Covers the role endpoints. A saved role (profiles, menu-action additions and exclusions, master
 * restrictions, transaction rights) is read back through every role read. Other tests cover
 * renaming, name conflicts, deletion with and without users, and the master lists. Create posts a
 * Role body with iCannotAddAfter 5 and finds the new id by name in the role summary, so names come
 * from Unique. Profiles are made with ProfileTests.Create. A user from NewUser ties a role to a
 * user for the delete refusal.
 */
using System.Net;
using System.Net.Http.Json;
using Newtonsoft.Json.Linq;

namespace Ixtenex.Security.WebApi.Tests;

[Collection(nameof(SecurityApi))]
public class RoleTests(SecurityApi api)
{
    /// <summary>
    /// Every body adds action 2 on menu 3 and excludes action 1 on menu 2; GetRoleDetails is
    /// expected to give these back as (3, 2, false) and (2, 1, true). The profiles argument is a
    /// comma-separated id list, and a null masters argument sends no restrictions.
    /// </summary>
    private static object Role(int id, string name, string profiles, int cannotAddAfter = 0, object? masters = null) => new
    {
        roleId = id, roleName = name, profileId = profiles, rolesMasters = masters,
        roleTransRights = new { iCannotAddAfter = cannotAddAfter, bAllowBillWiseAcc = true },
        menuActionAddition = new[] { new { iMenu = 3, iAction = 2 } },
        menuActionExclusion = new[] { new { iMenu = 2, iAction = 1 } }
    };

    /// <summary>
    /// Unwraps the "result" member of a GET reply; the ! assumes that the member is present.
    /// </summary>
    private static async Task<JToken> Result(HttpClient client, string path) => (await SecurityApi.Json(await client.GetAsync(path)))["result"]!;

    /// <summary>
    /// Adds a role and answers its id, read from the role summary.
    /// </summary>
    private static async Task<int> Create(HttpClient client, string name, string profiles, object? masters = null)
    {
        Assert.Equal(HttpStatusCode.OK, (await client.PostAsJsonAsync("/Role/UpsertRole", Role(0, name, profiles, 5, masters))).StatusCode);
        return (int)(await Result(client, "/Role/GetRoleSummary")).Single(r => (string?)r["sRoleName"] == name)["iId"]!;
    }

    /// <summary>
    /// The prefix plus 12 hex digits of a GUID.
    /// </summary>
    private static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N")[..12];

    [Fact]
    public async Task UpsertRole_saves_a_role_that_every_role_read_gives_back()
    {
        var client = await api.AdminClient();
        int viewer = await ProfileTests.Create(client, Unique("P"), (2, 1), (2, 3));
        int editor = await ProfileTests.Create(client, Unique("P"), (3, 1));
        string name = Unique("R");
        // The role gets both new profiles as "viewer,editor" and one restriction on master type
        // 10, tag 7, with view set.
        int id = await Create(client, name, $"{viewer},{editor}", new[] { new { iMasterTypeId = 10, iTagId = 7, bMaster = true, bView = true } });

        var details = await Result(client, $"/Role/GetRoleDetails?roleId={id}");
        var profiles = await Result(client, $"/Role/GetProfiles?roleId={id}");
        // These are the actions of menu 2 for the two profiles. The viewer profile was made with
        // actions 1 and 3 of menu 2, and bProfile is expected as 1, 0, 1, 0.
        var actions = await Result(client, $"/Role/GetActions?menuId=2&profileId={viewer},{editor}");
        var restriction = (await Result(client, $"/Role/GetEntryRestriction?roleId={id}")).Single();
        var rights = (await Result(client, $"/Role/GetTransactionRights?roleId={id}")).Single();

        Assert.Equal($"{viewer},{editor}", (string?)details[0]!["sProfiles"]);
        Assert.Equal([(3, 2, false), (2, 1, true)], details.Select(d => ((int)d["iMenu"]!, (int)d["iAction"]!, (bool)d["bExclude"]!)));
        Assert.Equal(2, (await Result(client, $"/Role/GetRoleProfile?roleId={id}")).Count());
        Assert.Equal(2, profiles.Count(p => (int)p["bSelected"]! == 1));
        Assert.Equal([1, 0, 1, 0], actions.Select(a => (int)a["bProfile"]!));
        // The restriction sent with type 10 is expected back under the master name "City". bReport
        // was never sent and is expected false.
        Assert.Equal(("City", 7, true, false), ((string?)restriction["sMaster"], (int)restriction["iTagId"]!, (bool)restriction["bView"]!, (bool)restriction["bReport"]!));
        Assert.Equal((5, true), ((int)rights["iCannotAddAfter"]!, (bool)rights["bAllowBillWiseAcc"]!));
        Assert.Contains(await Result(client, "/Users/GetRoles"), r => (string?)r["sName"] == name);
    }

    [Fact]
    public async Task UpsertRole_updates_a_role_and_refuses_a_taken_name()
    {
        var client = await api.AdminClient();
        int id = await Create(client, Unique("R"), "1");
        string renamed = Unique("R");

        // The update keeps the id, sends an empty profile list and sets iCannotAddAfter to 9. The
        // role then has no profiles, so GetRoleProfile is expected to give 404.
        var updated = await SecurityApi.Json(await client.PostAsJsonAsync("/Role/UpsertRole", Role(id, renamed, "", 9)));
        // Renaming the role to an existing name, "Administrator", is expected to give 409.
        var taken = await client.PostAsJsonAsync("/Role/UpsertRole", Role(id, "Administrator", "1"));

        Assert.Equal("Role Updated Successfully.", (string?)updated["message"]);
        Assert.Equal(renamed, (string?)(await Result(client, $"/Role/GetRoleDetails?roleId={id}"))[0]!["sRoleName"]);
        Assert.Equal(9, (int)(await Result(client, $"/Role/GetTransactionRights?roleId={id}"))[0]!["iCannotAddAfter"]!);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/Role/GetRoleProfile?roleId={id}")).StatusCode);
        Assert.Equal(HttpStatusCode.Conflict, taken.StatusCode);
    }

    [Fact]
    public async Task DeleteRole_deletes_a_role_but_not_one_that_users_have()
    {
        var client = await api.AdminClient();
        int free = await Create(client, Unique("R"), "1");
        int used = await Create(client, Unique("R"), "1");
        // A user is given role used. The status is not checked, but the 409 below relies on this
        // insert succeeding.
        await client.PostAsJsonAsync("/User/InsertUser", NewUser.Body(used));

        // Deletion goes through a GET request on this route.
        var deleted = await client.GetAsync($"/Role/DeleteRole?roleId={free}");
        var refused = await client.GetAsync($"/Role/DeleteRole?roleId={used}");

        Assert.Equal(HttpStatusCode.OK, deleted.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/Role/GetRoleDetails?roleId={free}")).StatusCode);
        Assert.Equal(HttpStatusCode.Conflict, refused.StatusCode);
    }

    [Fact]
    public async Task GetMasterData_lists_the_items_of_a_master()
    {
        var client = await api.AdminClient();
        string city = Unique("City");
        await client.PostAsJsonAsync("/City/UpsertCity", new { Id = 0, Name = city });
        await client.PostAsJsonAsync("/City/UpsertCity", new { Id = 0, Name = city + "b" });

        var masters = await Result(client, "/Role/GetMasters");
        // Master 10 is searched with the unique city prefix, so only the two cities just added can
        // match, and they are expected in the order city, then city plus "b".
        var items = await Result(client, $"/Role/GetMasterData?masterId=10&typeId=0&searchCondition={city}");

        Assert.Contains(masters, m => (int)m["iId"]! == 10 && (string?)m["sName"] == "City");
        Assert.Equal([city, city + "b"], items.Select(i => (string?)i["sName"]));
        // Master 1 is expected to list no items and to give 404.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/Role/GetMasterData?masterId=1&typeId=0")).StatusCode);
    }
}
