/*
 * Exercises the GsgTransaction endpoints for orders, carts and wish lists, along with the Focus
 * posting an order leaves behind. Start seeds a product whose code and name are both GSG-<id> and
 * signs in as admin on channel 1. SignIn logs in through /Login/Login for a chosen channel and
 * sets the bearer token. Summary lists the TransIds of a transaction summary asked for with
 * RefreshFlag set. Tests that need their own document series or summary use the random product id
 * as BE, so rows other tests save under the fixed BE 77 cannot show up there.
 */
using System.Net;
using System.Net.Http.Json;

namespace Ixtenex.Quantum.Api.Tests;

public class GsgTransactionTests(StandInsApi standIns) : IClassFixture<StandInsApi>
{
    private async Task<(HttpClient Client, int Product, string Code)> Start()
    {
        var product = Random.Shared.Next(1_000_000, int.MaxValue);
        var code = "GSG-" + product;
        await standIns.Sql("INSERT INTO t_m_Product (Id, Code, Name) VALUES (@Id, @Code, @Code)", ("@Id", product), ("@Code", code));
        return (await SignIn("admin", "Admin@123", 1), product, code);
    }

    private async Task<HttpClient> SignIn(string loginName, string password, int channel)
    {
        var client = standIns.CreateClient();
        var login = await client.PostAsJsonAsync("/Login/Login", new { LoginName = loginName, Password = password, EntityId = 1, ChannelId = channel });
        client.DefaultRequestHeaders.Authorization = new("Bearer", (string?)(await QuantumApi.Json(login))["Response"]!["AccessToken"]);
        return client;
    }

    private static async Task<List<int?>> Summary(HttpClient client, int docType, int be) =>
        (await QuantumApi.Json(await client.GetAsync($"/GsgTransaction/GetTransactionSummary?DocType={docType}&Be={be}&RefreshFlag=true")))["Response"]!
            .Select(row => (int?)row["TransId"]).ToList();

    [Fact]
    public async Task An_order_is_saved_posted_to_Focus_listed_read_and_deleted()
    {
        var (client, product, code) = await Start();
        // EventName carries the unique product code, so the summary search below finds only this
        // order. Its NetAmount 10 is Qty 4 × Rate 2.5.
        var order = new { TransId = 0, Date = "2025-03-01", Country = 1, BE = 77, EventName = code, Body = new[] { new { Product = product, Qty = 4m, Rate = 2.5m } } };

        var saved = await client.PostAsJsonAsync("/GsgTransaction/UpsertOrder", order);

        Assert.Equal(HttpStatusCode.Created, saved.StatusCode);
        // The `with` expression makes a copy of the anonymous order with Body null; an order
        // without lines is refused with 400.
        var withoutBody = await client.PostAsJsonAsync("/GsgTransaction/UpsertOrder", order with { Body = null! });
        Assert.Equal(HttpStatusCode.BadRequest, withoutBody.StatusCode);
        var id = (int)(await QuantumApi.Json(saved))["Response"]!;
        // The postings folder sits beside the outbox folder, and the saved order's id appears
        // there as the JSON string value of transId.
        var postings = File.ReadAllText(Path.Combine(Path.GetDirectoryName(standIns.Outbox)!, "postings", "postings.jsonl"));
        Assert.Contains($"\"transId\":\"{id}\"", postings);
        var summary = await QuantumApi.Json(await client.GetAsync($"/GsgTransaction/GetTransactionSummary?DocType=1&Be=77&Search={code}&RefreshFlag=true"));
        Assert.Equal(10m, (decimal)summary["Response"]!.Single()["NetAmount"]!);
        var details = await QuantumApi.Json(await client.GetAsync($"/GsgTransaction/GetTransactionDetails?id={id}&docType=1&be=77"));
        // ProductName comes from the seeded product, whose name is the code.
        Assert.Equal(code, (string?)details["Response"]!["Body"]![0]!["ProductName"]);

        // HttpClient.DeleteAsync takes no content, so a DELETE with a JSON body goes through an
        // HttpRequestMessage.
        var delete = new HttpRequestMessage(HttpMethod.Delete, "/GsgTransaction/DeleteTransaction")
        { Content = JsonContent.Create(new { DocType = 1, BE = 77, IdCollection = new[] { new { Id = id } } }) };
        Assert.Equal(HttpStatusCode.OK, (await client.SendAsync(delete)).StatusCode);
        // Once the order is deleted, asking for its details answers 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync($"/GsgTransaction/GetTransactionDetails?id={id}&docType=1&be=77")).StatusCode);
    }

    [Fact]
    public async Task A_cart_line_is_saved_and_a_product_is_wished_for_once()
    {
        var (client, product, _) = await Start();
        var cart = new { TransId = 0, Date = "2025-03-01", Customer = 1, Warehouse = 1, Product = product, Qty = 2m, Rate = 3m, Unit = 1, TotalRate = 6m, BE = 77 };
        var wish = new { TransId = 0, Product = product, Quantity = 1m, Customer = 1, BE = 77 };

        Assert.Equal(HttpStatusCode.Created, (await client.PostAsJsonAsync("/GsgTransaction/UpsertCart", cart)).StatusCode);
        Assert.Equal(HttpStatusCode.Created, (await client.PostAsJsonAsync("/GsgTransaction/UpsertWishList", wish)).StatusCode);
        // Posting the same wish for the same product, customer and BE a second time is refused
        // with 409.
        Assert.Equal(HttpStatusCode.Conflict, (await client.PostAsJsonAsync("/GsgTransaction/UpsertWishList", wish)).StatusCode);
    }

    [Fact]
    public async Task A_summary_lists_only_what_the_user_made_on_the_channel()
    {
        var (client, product, code) = await Start();
        // A BE of its own keeps carts from other tests out of this summary.
        var be = product;
        // A second user whose login name is the product code, with password Other@123.
        await standIns.Sql("INSERT INTO t_s_User (LoginName, Password) VALUES (@Login, SHA2('Other@123', 256))", ("@Login", code));
        var cart = new { TransId = 0, Date = "2025-03-01", Customer = 1, Warehouse = 1, Product = product, Qty = 1m, Rate = 1m, TotalRate = 1m, BE = be };
        var id = (int)(await QuantumApi.Json(await client.PostAsJsonAsync("/GsgTransaction/UpsertCart", cart)))["Response"]!;

        // Doc type 3 lists the cart only for the user who made it, on the channel it was made on.
        // The same admin on channel 2 and the other user on channel 1 don't see it.
        Assert.Equal([id], await Summary(client, 3, be));
        Assert.DoesNotContain(id, await Summary(await SignIn("admin", "Admin@123", 2), 3, be));
        Assert.DoesNotContain(id, await Summary(await SignIn(code, "Other@123", 1), 3, be));
    }

    [Fact]
    public async Task Orders_are_numbered_in_the_document_series_and_stepped_through_by_GetDocNo()
    {
        var (client, product, _) = await Start();
        // A fresh BE starts an empty ORD series, so the first number asked for is ORD-000001.
        var be = product;
        async Task<(int? Id, string? DocNo)> DocNo(int type, int transId = 0)
        {
            // As the checks below show, type 1 gives the next number. Type 2 gives the order
            // before transid, or the last order when transid is 0. Type 3 gives the order after
            // transid.
            var row = (await QuantumApi.Json(await client.GetAsync($"/GsgTransaction/GetDocNo?docType=7&bE={be}&type={type}&transid={transId}")))["Response"]?.FirstOrDefault();
            return ((int?)row?["Id"], (string?)row?["DocNo"]);
        }
        async Task<int> Order() => (int)(await QuantumApi.Json(await client.PostAsJsonAsync("/GsgTransaction/UpsertOrder",
            new { TransId = 0, Date = "2025-03-01", Country = 1, BE = be, Body = new[] { new { Product = product, Qty = 1m, Rate = 1m } } })))["Response"]!;

        Assert.Equal("ORD-000001", (await DocNo(1)).DocNo);
        // The tuple's elements are awaited left to right, so first takes ORD-000001 and second
        // takes ORD-000002.
        var (first, second) = (await Order(), await Order());

        // With two orders saved, the next number moves on to ORD-000003.
        Assert.Equal("ORD-000003", (await DocNo(1)).DocNo);
        Assert.Equal((second, "ORD-000002"), await DocNo(2));
        Assert.Equal((first, "ORD-000001"), await DocNo(2, second));
        Assert.Equal((second, "ORD-000002"), await DocNo(3, first));
    }
}
