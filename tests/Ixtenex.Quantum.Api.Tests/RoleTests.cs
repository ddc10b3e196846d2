/*
 * Tests of role administration: rights are saved and read back, some names and rights are refused,
 * and roles are deleted. Upsert sends a role as its id, its name and its screen–action pairs,
 * where id 0 asks for a new role. Delete sends a JSON array of ids in the body of a DELETE. Each
 * test signs in as admin through the shared QuantumApi and uses a GUID-based name, so reruns never
 * collide on names.
 */
using System.Net;
using System.Net.Http.Json;
using Newtonsoft.Json.Linq;

namespace Ixtenex.Quantum.Api.Tests;

[Collection(nameof(QuantumApi))]
public class RoleTests(QuantumApi api)
{
    /// <summary>
    /// Each tuple becomes one ScreenId/ActionId pair in Details.
    /// </summary>
    private static Task<HttpResponseMessage> Upsert(HttpClient client, int id, string name, params (int Screen, int Action)[] rights) =>
        client.PostAsJsonAsync("/Role/UpsertRole", new { Id = id, Name = name, Details = rights.Select(r => new { ScreenId = r.Screen, ActionId = r.Action }) });

    /// <summary>
    /// HttpClient.DeleteAsync takes no body, so the request is built by hand to carry the id list.
    /// </summary>
    private static HttpRequestMessage Delete(int id) =>
        new(HttpMethod.Delete, "/Role/DeleteRole") { Content = JsonContent.Create(new[] { new { Id = id } }) };

    [Fact]
    public async Task UpsertRole_saves_the_rights_that_GetRoleDetails_and_GetRoleSummary_show()
    {
        var client = await api.AuthorizedClient();
        // Screen 10 must offer more than one action, Approve among them, for the rights saved
        // below to be valid.
        var actions = (JArray)(await QuantumApi.Json(await client.GetAsync("/Role/GetActionList?screenId=10")))["Response"]!;
        Assert.Contains(actions, a => (string?)a["ActionName"] == "Approve");
        Assert.True(actions.Count > 1);

        var name = "Buyer" + Guid.NewGuid().ToString("N")[..8];
        // Id 0 creates the role, and the 201 response carries the new id.
        var saved = await Upsert(client, 0, name, (10, 1), (10, 2));
        Assert.Equal(HttpStatusCode.Created, saved.StatusCode);
        int id = (int)(await QuantumApi.Json(saved))["Response"]!;
        // Saving again under the new id replaces the rights: the pair 10:2 is dropped, and 13:5
        // and 13:6 are added.
        Assert.Equal(HttpStatusCode.Created, (await Upsert(client, id, name, (10, 1), (13, 5), (13, 6))).StatusCode);

        var details = (await QuantumApi.Json(await client.GetAsync($"/Role/GetRoleDetails?role={id}")))["Response"]!;
        Assert.Equal(name, (string?)details["RoleDetails"]![0]!["Name"]);
        // The details list exactly the rights of the last save, in this order.
        Assert.Equal(new[] { "10:1", "13:5", "13:6" }, details["ScreenDetails"]!.Select(r => $"{r["ScreenId"]}:{r["ActionId"]}"));

        // The unique name makes the search match this role alone, so there is one row and
        // TotalRows is 1.
        var summary = (await QuantumApi.Json(await client.GetAsync($"/Role/GetRoleSummary?pageNo=1&pageSize=10&search={name}")))["Response"]!;
        Assert.Equal(id, (int)summary["Data"]!.Single()["Id"]!);
        Assert.Equal(1, (int)summary["Pagination"]!["TotalRows"]!);
        // With a page size of 1 and at least this role plus the seeded ones, there are two or more
        // pages.
        var paged = (await QuantumApi.Json(await client.GetAsync("/Role/GetRoleSummary?pageNo=1&pageSize=1")))["Response"]!;
        Assert.Single((JArray)paged["Data"]!);
        Assert.True((int)paged["Pagination"]!["TotalPages"]! >= 2);
    }

    [Fact]
    public async Task UpsertRole_refuses_a_taken_name_and_an_action_the_screen_does_not_offer()
    {
        var client = await api.AuthorizedClient();
        // Administrator is a name already taken, so the create is refused as a conflict.
        Assert.Equal(HttpStatusCode.Conflict, (await Upsert(client, 0, "Administrator", (3, 1))).StatusCode);
        // Screen 3 (Users) offers no Approve.
        var refused = await Upsert(client, 0, "Role" + Guid.NewGuid().ToString("N")[..8], (3, 5));
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        // A right the screen does not offer is answered with 400 and code 0.
        Assert.Equal(0, (int)(await QuantumApi.Json(refused))["Code"]!);
        // int.MaxValue is used as an id no role has.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("/Role/GetRoleDetails?role=2147483647")).StatusCode);
    }

    [Fact]
    public async Task DeleteRole_removes_a_free_role_but_not_one_held_by_a_user()
    {
        var client = await api.AuthorizedClient();
        // Role 1 is held by a user, so deleting it is a conflict.
        Assert.Equal(HttpStatusCode.Conflict, (await client.SendAsync(Delete(1))).StatusCode);
        int id = (int)(await QuantumApi.Json(await Upsert(client, 0, "Temp" + Guid.NewGuid().ToString("N")[..8], (3, 1))))["Response"]!;
        Assert.Equal(HttpStatusCode.OK, (await client.SendAsync(Delete(id))).StatusCode);
        // A second delete of the same id, and then a lookup of it, both fail because the role is
        // gone.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.SendAsync(Delete(id))).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync($"/Role/GetRoleDetails?role={id}")).StatusCode);
    }
}
