using System.Data;
using Ixtenex.Service.Common.CommonService;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;

namespace Ixtenex.Quantum.Api.Tests;

public class RequestCacheTests
{
    [Fact]
    public async Task A_failed_query_is_not_cached_and_the_next_call_pages_the_searched_rows()
    {
        var cache = new RequestCache(new MemoryCache(new MemoryCacheOptions()));
        var table = new DataTable();
        table.Columns.Add("Name");
        foreach (var name in new[] { "Bolt", "Nut", "Bolt M8", "Washer", "Bolt M10" })
            table.Rows.Add(name);

        await Assert.ThrowsAsync<InvalidOperationException>(() =>
            cache.GetOrExecute<string>("products", () => throw new InvalidOperationException("down"), 1, 2, 0, "", null));
        var page = (DataTable)await cache.GetOrExecute("products", () => Task.FromResult(JsonConvert.SerializeObject(table)), 2, 2, 0, "", "bolt");

        Assert.Equal(["Bolt M10"], page.AsEnumerable().Select(row => row["Name"]));
    }
}
