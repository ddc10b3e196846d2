/*
 * Runs the same checks over the City, Country and Department masters by building routes from the
 * master name and the action names in each InlineData row. Each row upserts a uniquely named item
 * with Id 0, then reads it back by search and by id. Separate tests cover refusals, the field list
 * of a master, the nested customer report (its rows inserted by direct SQL), and the fixed status
 * of each sample response route.
 */
using System.Net;
using System.Net.Http.Json;
using Newtonsoft.Json.Linq;

namespace Ixtenex.Security.WebApi.Tests;

[Collection(nameof(SecurityApi))]
public class MasterTests(SecurityApi api)
{
    [Theory]
    [InlineData("City", "UpsertCity", "GetCities", "GetCitybyId")]
    [InlineData("Country", "UpsertCountry", "GetCountry", "GetCountrybyId")]
    [InlineData("Department", "UpsertDepartment", "GetDepartment", "GetDepartmentbyId")]
    public async Task Upsert_then_search_and_get_by_id(string master, string upsert, string search, string byId)
    {
        var client = await api.AdminClient();
        var name = master + Guid.NewGuid().ToString("N");

        // Id 0 asks for an insert. The reply's result array carries the new row's iId at index 0.
        var created = await client.PostAsJsonAsync($"/{master}/{upsert}", new { Id = 0, Name = name });
        Assert.Equal(HttpStatusCode.Created, created.StatusCode);
        var id = (int)(await SecurityApi.Json(created))["result"]![0]!["iId"]!;

        var found = await SecurityApi.Json(await client.GetAsync($"/{master}/{search}?search={name}"));
        // Single fails unless the search matches exactly one item, which the GUID suffix of the
        // name keeps true.
        Assert.Equal(id, (int)found["result"]!.Single()["iId"]!);
        var one = await SecurityApi.Json(await client.GetAsync($"/{master}/{byId}?id={id}"));
        Assert.Equal(name, (string?)one["result"]![0]!["sName"]);
    }

    [Theory]
    [InlineData("City", "UpsertCity", "GetCitybyId")]
    [InlineData("Country", "UpsertCountry", "GetCountrybyId")]
    [InlineData("Department", "UpsertDepartment", "GetDepartmentbyId")]
    public async Task Duplicate_name_conflicts_and_unknown_id_is_refused(string master, string upsert, string byId)
    {
        var client = await api.AdminClient();
        var name = master + Guid.NewGuid().ToString("N");
        // This first insert only creates the name; its status is not checked.
        await client.PostAsJsonAsync($"/{master}/{upsert}", new { Id = 0, Name = name });

        // A second insert with the same name is expected to give 409.
        Assert.Equal(HttpStatusCode.Conflict, (await client.PostAsJsonAsync($"/{master}/{upsert}", new { Id = 0, Name = name })).StatusCode);
        // An update of an id no row has (int.MaxValue) is expected to give 400. The name is
        // changed so that the name clash cannot be the cause.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsJsonAsync($"/{master}/{upsert}", new { Id = int.MaxValue, Name = name + "x" })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/{master}/{byId}?id={int.MaxValue}")).StatusCode);
    }

    [Fact]
    public async Task Master_fields_list_the_fields_of_a_master_that_has_them()
    {
        // No token is set; the master field route is called anonymously.
        var client = api.CreateClient();

        var fields = await SecurityApi.Json(await client.GetAsync("/MasterField/GetMastersFields?master=City"));
        Assert.Contains(fields["result"]!, field => (string?)field["sFieldName"] == "sName");
        // "Bank" is expected to have no field rows and to give 404.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/MasterField/GetMastersFields?master=Bank")).StatusCode);
    }

    [Fact]
    public async Task Customer_details_nest_orders_and_their_products()
    {
        var name = "Customer" + Guid.NewGuid().ToString("N");
        // Three statements run in one command. Each LAST_INSERT_ID() takes the id of the row
        // inserted just before, so the customer points to the order and the order to the product,
        // and all three carry the unique name.
        await FileTests.Sql(api, "INSERT INTO Products (sProductName, nUnitPrice) VALUES (@name, 120); " +
            "INSERT INTO Orders (sOrderName, sOrderNo, iProductId) VALUES (@name, 'ORD-1', LAST_INSERT_ID()); " +
            "INSERT INTO Customers (sCustomerName, iOrderId) VALUES (@name, LAST_INSERT_ID());", name);

        // This reply is parsed as a bare array, not as an object with a "result" member like the
        // other routes.
        var customers = JArray.Parse(await api.CreateClient().GetStringAsync("/Customer/GetCustomerDetails"));

        // Each element holds a "customer" object and an "orders" array; each order holds its
        // "order" object and a "products" array.
        var order = customers.Single(c => (string?)c["customer"]!["sCustomerName"] == name)["orders"]!.Single();
        Assert.Equal("ORD-1", (string?)order["order"]!["sOrderNo"]);
        Assert.Equal(name, (string?)order["products"]!.Single()["sProductName"]);
    }

    [Theory]
    [InlineData("GetData", HttpStatusCode.OK)]
    [InlineData("Delete", HttpStatusCode.OK)]
    [InlineData("Created", HttpStatusCode.Created)]
    [InlineData("BadRequest", HttpStatusCode.BadRequest)]
    [InlineData("NotFound", HttpStatusCode.NotFound)]
    [InlineData("Conflict", HttpStatusCode.Conflict)]
    [InlineData("InternalServerError", HttpStatusCode.InternalServerError)]
    public async Task Response_samples_answer_their_fixed_status(string route, HttpStatusCode status)
    {
        var client = await api.AdminClient();

        // The route is appended as is, and each row pairs a sample route with the status it must
        // give.
        Assert.Equal(status, (await client.GetAsync("/ResponseTest/" + route)).StatusCode);
    }
}
