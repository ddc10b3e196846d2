/*
 * Tests the dashboard endpoints: document counts per type and status over a date range, and the
 * notification list with its read and responded flags. xUnit makes a new class instance for each
 * test, so each test draws its own random BE. Rows seeded through standIns.Sql and every request
 * carry that BE, which keeps them apart from other tests' rows in the database the class fixture
 * shares. Notify seeds type-4 notifications for user 1 under that BE. Requests use an admin client
 * from VendorTests.Admin, and the checks read the Response or Message field of the JSON answer.
 */
using System.Net;
using System.Net.Http.Json;
using Newtonsoft.Json.Linq;

namespace Ixtenex.Quantum.Api.Tests;

public class DashBoardTests(StandInsApi standIns) : IClassFixture<StandInsApi>
{
    private readonly int be = Random.Shared.Next(1_000_000, int.MaxValue);

    /// <summary>
    /// Seeds one type-4 notification for user 1 under this test's BE, with the given TransId.
    /// </summary>
    private Task Notify(int transId) => standIns.Sql(
        "INSERT INTO t_d_Notification (NotificationType, TransId, UserId, BE, Message) VALUES (4, @TransId, 1, @BE, 'Order awaiting approval')",
        ("@TransId", transId), ("@BE", be));

    [Fact]
    public async Task GetDashBoardDetails_counts_the_documents_of_the_period()
    {
        await standIns.Sql("INSERT INTO t_t_PRHd (DocNo, `Date`, BE, Status) VALUES ('PR-D1', '2025-03-01', @BE, 0), ('PR-D2', '2025-03-02', @BE, 1), ('PR-D3', '2025-04-01', @BE, 1)", ("@BE", be));

        var response = await (await VendorTests.Admin(standIns)).GetAsync($"/DashBoard/GetDashBoardDetails?FromDate=2025-03-01&ToDate=2025-03-31&Be={be}");

        var documents = (await QuantumApi.Json(response))["Response"]!["Documents"]!;
        // Only the two March headers count, because PR-D3 on 1 April falls after ToDate. Status 0
        // and status 1 each hold one document, and each DocType prints as 1, giving "1:0:1" and
        // "1:1:1".
        Assert.Equal(["1:0:1", "1:1:1"], documents.Select(d => $"{d["DocType"]}:{d["Status"]}:{d["Count"]}"));
    }

    [Fact]
    public async Task Notifications_are_listed_marked_read_and_dealt_with()
    {
        await Notify(1);
        await Notify(2);
        var client = await VendorTests.Admin(standIns);
        async Task<JToken> List(string route) => (await QuantumApi.Json(await client.GetAsync(route)))["Response"]!;
        // Both seeded notifications are listed, TransId 2 ahead of 1.
        Assert.Equal(new[] { 2, 1 }, (await List($"/DashBoard/GetNotification?be={be}&type=4")).Select(n => (int)n["TransId"]!));

        var read = await client.PostAsJsonAsync("/DashBoard/UpdateNotificationStatus", new { NotificationType = 4, TransId = 1, BE = be });
        var dealt = await client.PostAsJsonAsync("/DashBoard/UpdateNotification", new { NotificationType = 4, TransId = 2, BE = be });

        Assert.Equal(HttpStatusCode.Created, read.StatusCode);
        Assert.Equal(HttpStatusCode.Created, dealt.StatusCode);
        // Notification 2, which UpdateNotification dealt with, drops out of GetNotification.
        // Notification 1, only marked read, stays listed.
        Assert.Equal(new[] { 1 }, (await List($"/DashBoard/GetNotification?be={be}&type=4")).Select(n => (int)n["TransId"]!));
        var all = (await List($"/DashBoard/GetAllNotification?be={be}")).Where(n => (int)n["NotificationType"]! == 4);
        // GetAllNotification still returns both. Notification 2 is responded and also read, so
        // UpdateNotification sets IsRead as well as IsResponded.
        Assert.Equal(new[] { "2:True:True", "1:True:False" }, all.Select(n => $"{n["TransId"]}:{n["IsRead"]}:{n["IsResponded"]}"));
    }

    [Fact]
    public async Task UpdateNotification_without_such_a_notification_is_refused()
    {
        // This test's fresh BE has no notification, so the update finds nothing to mark and is
        // refused.
        var response = await (await VendorTests.Admin(standIns)).PostAsJsonAsync("/DashBoard/UpdateNotification", new { NotificationType = 4, TransId = 1, BE = be });

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Equal("Notification not found", (string?)(await QuantumApi.Json(response))["Message"]);
    }
}
