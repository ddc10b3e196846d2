/*
 * Tests of the tag, product, stock, rate and address lookups, reading rows each test inserts
 * straight into the database. Insert runs an INSERT with positional values bound as @p0, @p1 and
 * so on, and returns LAST_INSERT_ID from the same connection. Entry and Product build on Insert to
 * create master entries and products named with the test's own marker. The tests then check each
 * lookup against those rows.
 */
using System.Net;
using System.Net.Http.Json;
using Newtonsoft.Json.Linq;

namespace Ixtenex.Quantum.Api.Tests;

/// <summary>
/// Tags, products, stock and rates are business data: each test inserts its own, named uniquely.
/// </summary>
[Collection(nameof(QuantumApi))]
public class TagTests(QuantumApi api)
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own eight-character marker
    /// for names and codes.
    /// </summary>
    private readonly string tag = Guid.NewGuid().ToString("N")[..8];

    /// <summary>Runs an INSERT and answers the id it gave.</summary>
    private async Task<int> Insert(string sql, params object?[] values) =>
        Convert.ToInt32(await QuantumApi.Sql(api.Services, sql + "; SELECT LAST_INSERT_ID()", values.Select((value, i) => ("@p" + i, value)).ToArray()));

    /// <summary>
    /// The code is the first three characters of the name, so a name shorter than three characters
    /// would throw. A null parent is bound as DBNull and leaves the entry without a parent.
    /// </summary>
    private Task<int> Entry(int tagId, string name, int? parent = null) =>
        Insert("INSERT INTO t_m_Master (TagId, Code, Name, ParentId) VALUES (@p0, @p1, @p2, @p3)", tagId, name[..3], $"{name} {tag}", parent);

    /// <summary>
    /// The code joins the name and the marker without a space, and the name joins them with one.
    /// </summary>
    private Task<int> Product(string name, int category, int unit) =>
        Insert("INSERT INTO t_m_Product (Code, Name, Category, BaseUnit) VALUES (@p0, @p1, @p2, @p3)", name + tag, $"{name} {tag}", category, unit);

    /// <summary>
    /// Answers the Response part of the body and drops the code and message.
    /// </summary>
    private static async Task<JToken> Response(HttpClient client, string path) => (await QuantumApi.Json(await client.GetAsync(path)))["Response"]!;

    [Fact]
    public async Task GetTagList_GetSubCategoryByCategory_and_GetMasterDetails_answer_from_the_entries()
    {
        var client = await api.AuthorizedClient();
        // The tag ids are those of the master table: 3 holds this category, and 4 holds the two
        // subcategories under it.
        int category = await Entry(3, "Stationery");
        int writing = await Entry(4, "Writing", category);
        await Entry(4, "Paper", category);

        var list = await Response(client, $"/Tag/GetTagList?TagId=4&Search={tag}");
        // The search by marker keeps only these two entries, and they come back in name order:
        // Paper before Writing.
        Assert.Equal(new[] { $"Paper {tag}", $"Writing {tag}" }, list.Select(e => (string)e["Name"]!));
        Assert.Equal(2, (await Response(client, $"/Tag/GetSubCategoryByCategory?be=0&category={category}")).Count());
        // The details of a subcategory carry its parent's name and the tag's name.
        var details = (await Response(client, $"/Tag/GetMasterDetails?TagId=4&Id={writing}")).Single();
        Assert.Equal($"Stationery {tag}", (string?)details["ParentName"]);
        Assert.Equal("SubCategory", (string?)details["Tag"]);
    }

    [Fact]
    public async Task GetProducts_pages_and_searches_the_cached_products_of_a_category_until_refreshed()
    {
        var client = await api.AuthorizedClient();
        // Tag 11 holds the unit used as the base unit of the products.
        int category = await Entry(3, "Office"), unit = await Entry(11, "Piece");
        await Product("Pen", category, unit);
        await Product("Pad", category, unit);

        var all = await Response(client, $"/Tag/GetProducts?Category={category}");
        Assert.Equal(new[] { $"Pad {tag}", $"Pen {tag}" }, all.Select(p => (string)p["Name"]!));
        Assert.Equal($"Piece {tag}", (string?)all[0]!["BaseUnitName"]);
        // Page 2 with a page size of 1 is the second product in name order, Pen.
        var page = await Response(client, $"/Tag/GetProducts?Category={category}&PageNumber=2&PageSize=1&RefreshFlag=false");
        Assert.Equal($"Pen {tag}", (string?)page.Single()["Name"]);
        Assert.Single(await Response(client, $"/Tag/GetProducts?Category={category}&Search=Pad&RefreshFlag=false"));

        // A third product is added after the cache was filled.
        await Product("Ink", category, unit);
        // RefreshFlag=false answers from the cache, which still holds two products.
        Assert.Equal(2, (await Response(client, $"/Tag/GetProducts?Category={category}&RefreshFlag=false")).Count());
        // Leaving the flag out reloads, and the new product appears.
        Assert.Equal(3, (await Response(client, $"/Tag/GetProducts?Category={category}")).Count());
    }

    [Fact]
    public async Task GetProductUnit_GetStock_and_GetProductRate_answer_for_one_product()
    {
        var client = await api.AuthorizedClient();
        // Tags 17 and 18 give the warehouse and the currency entries used by the stock and rate
        // rows.
        int category = await Entry(3, "Tools"), piece = await Entry(11, "Piece"), box = await Entry(11, "Box");
        int store = await Entry(17, "Store"), currency = await Entry(18, "Dirham");
        int product = await Product("Drill", category, piece);
        // Box is an extra unit with factor 12; the base unit Piece is expected to be listed first,
        // with factor 1.
        await Insert("INSERT INTO t_m_ProductUnit (ProductId, UnitId, Factor, IsDefault) VALUES (@p0, @p1, 12, 1)", product, box);
        await Insert("INSERT INTO t_m_Stock (ProductId, Warehouse, BE, Qty) VALUES (@p0, @p1, 0, 40)", product, store);
        // The same product and unit get two rates: 2.25 without a currency and 2.5 in Dirham.
        await Insert("INSERT INTO t_m_ProductRate (ProductId, UnitId, Rate) VALUES (@p0, @p1, 2.25)", product, piece);
        await Insert("INSERT INTO t_m_ProductRate (ProductId, UnitId, Currency, Rate) VALUES (@p0, @p1, @p2, 2.5)", product, piece, currency);

        var units = await Response(client, $"/Tag/GetProductUnit?Product={product}");
        // The format 0.## drops trailing zeros, so a factor of 12.000 prints as 12.
        Assert.Equal(new[] { $"Piece {tag}:1", $"Box {tag}:12" }, units.Select(u => $"{u["Name"]}:{(decimal)u["Factor"]!:0.##}"));
        var stock = (await Response(client, $"/Tag/GetStock?Product={product}")).Single();
        Assert.Equal(40m, (decimal)stock["Qty"]!);
        Assert.Equal($"Store {tag}", (string?)stock["WarehouseName"]);
        // Giving the currency picks the 2.5 rate; leaving it out picks the 2.25 rate.
        Assert.Equal(2.5m, (decimal)(await Response(client, $"/Tag/GetProductRate?ProductId={product}&UnitId={piece}&Currency={currency}"))[0]!["Rate"]!);
        Assert.Equal(2.25m, (decimal)(await Response(client, $"/Tag/GetProductRate?ProductId={product}&UnitId={piece}"))[0]!["Rate"]!);
        // TagId 50 asks for the details of a product, whose category name comes from the category
        // entry.
        Assert.Equal($"Tools {tag}", (string?)(await Response(client, $"/Tag/GetMasterDetails?TagId=50&Id={product}"))[0]!["CategoryName"]);
    }

    [Fact]
    public async Task UpsertAddress_saves_an_address_that_GetAddressDetails_names_and_refuses_it_twice()
    {
        var client = await api.AuthorizedClient();
        // Country, state and city are chained through ParentId, and the customer is an entry of
        // tag 20.
        int customer = await Entry(20, "Customer"), country = await Entry(8, "Country"), state = await Entry(9, "State", country), city = await Entry(10, "City", state);
        var address = new
        {
            Id = 0, Customer = customer, ContactName = "Ann", CompanyName = "Acme", AddressLine1 = "1 Main Street", AddressLine2 = "", Landmark = "",
            Country = country, State = state, City = city, PinCode = "12345", Phone = "0501234567", Email = "ann@example.com", BE = 0
        };
        var saved = await client.PostAsJsonAsync("/Tag/UpsertAddress", address);
        Assert.Equal(HttpStatusCode.Created, saved.StatusCode);
        int id = (int)(await QuantumApi.Json(saved))["Response"]!;
        // Posting the same address a second time is refused as a conflict.
        Assert.Equal(HttpStatusCode.Conflict, (await client.PostAsJsonAsync("/Tag/UpsertAddress", address)).StatusCode);

        var details = (await Response(client, $"/Tag/GetAddressDetails?Customer={customer}&Id={id}")).Single();
        Assert.Equal($"City {tag}", (string?)details["CityName"]);
        Assert.Equal($"Customer {tag}", (string?)details["CustomerName"]);
        // An id no address has is answered with a not-found message rather than an empty list.
        var missing = await QuantumApi.Json(await client.GetAsync($"/Tag/GetAddressDetails?Customer={customer}&Id=2147483647"));
        Assert.Equal("Record(s) Not Found", (string?)missing["Message"]);
    }
}
