/*
 * A data-driven test that each report endpoint finds the two seeded transactions and pages them.
 * Seed runs once per test process and inserts one vendor plus two purchase requests under a random
 * business entity. It then derives, through INSERT…SELECT, an RFQ, a quotation and a status-4
 * order for each request. Every report call filters by that entity and by the run marker, so the
 * rows of other tests and runs stay out of the counts.
 */
using Newtonsoft.Json.Linq;

namespace Ixtenex.Quantum.Api.Tests;

public class ReportTests(StandInsApi standIns) : IClassFixture<StandInsApi>
{
    /// <summary>
    /// An eight-character marker from a GUID, put in the vendor's name and every document number so
    /// that Search matches this run only.
    /// </summary>
    private static readonly string Run = Guid.NewGuid().ToString("N")[..8];
    /// <summary>
    /// A random business entity in the range 1,000,000 to int.MaxValue − 1, so every report
    /// filtered by BE sees only this run's seeded rows.
    /// </summary>
    private static readonly int Be = Random.Shared.Next(1_000_000, int.MaxValue);
    /// <summary>
    /// Static so that every theory case shares the one seeding task.
    /// </summary>
    private static Task? seeded;

    /// <summary>Two requests, each with its RFQ, a quotation of one vendor and a confirmed order.</summary>
    private Task Seed() => LazyInitializer.EnsureInitialized(ref seeded, () => standIns.Sql(
        "INSERT INTO t_m_Vendor (CompanyName, Country, Email, Status) VALUES (CONCAT('Vendor ', @Run), 1, CONCAT(@Run, '@example.com'), 1);"
        + "INSERT INTO t_t_PRHd (DocNo, `Date`, BE, Status, CreatedBy) VALUES (CONCAT('PR-', @Run, '-1'), '2025-03-01', @BE, 1, 1), (CONCAT('PR-', @Run, '-2'), '2025-03-02', @BE, 1, 1);"
        + "INSERT INTO t_t_RFQHd (DocNo, `Date`, PRHeaderId, BE) SELECT REPLACE(h.DocNo, 'PR-', 'RFQ-'), h.`Date`, h.Id, h.BE FROM t_t_PRHd h WHERE h.BE = @BE;"
        + "INSERT INTO t_t_QuotationHd (HeaderId, DocNo, `Date`, Vendor, PrHeaderId, BE, Status) SELECT r.Id, REPLACE(r.DocNo, 'RFQ-', 'QT-'), r.`Date`, v.Id, r.PRHeaderId, r.BE, 1"
        + " FROM t_t_RFQHd r JOIN t_m_Vendor v ON v.Email = CONCAT(@Run, '@example.com') WHERE r.BE = @BE;"
        + "INSERT INTO t_t_POHd (DocNo, `Date`, QuotationId, PRHeaderId, Vendor, NetValue, BE, Status) SELECT REPLACE(q.DocNo, 'QT-', 'PO-'), q.`Date`, q.Id, q.PrHeaderId, q.Vendor, 100, q.BE, 4"
        + " FROM t_t_QuotationHd q WHERE q.BE = @BE;",
        ("@Run", Run), ("@BE", Be)))!;

    /// <summary>
    /// Each row gives the endpoint, any extra filters it needs to include the seeded rows, and the
    /// number of rows expected.
    /// </summary>
    [Theory]
    [InlineData("GetPurchaseRequestReport", "", 2)]
    [InlineData("GetPurchaseRequestPostingReport", "", 2)]
    [InlineData("GetRFQReport", "", 2)]
    [InlineData("GetQuotationReport", "", 2)]
    [InlineData("GetPurchaseOrderReport", "&Status=4", 2)]
    [InlineData("GetVendorStatementReport", "", 2)]
    [InlineData("GetLogReport", "&DocType=1&Actions=2", 2)]
    [InlineData("GetUnpostedReport", "&DocType=PO", 2)]
    public async Task Reports_page_the_rows_of_the_transactions(string report, string filters, int rows)
    {
        // The first call starts the seed and stores its task; later calls await that same finished
        // task.
        await Seed();

        // PageSize=1 means page 1 holds one row while the totals still count both; the date range
        // covers the 2025-03 seed dates.
        var response = await QuantumApi.Json(await (await VendorTests.Admin(standIns)).GetAsync(
            $"/Report/{report}?FromDate=2025-01-01&ToDate=2099-12-31&PageNo=1&PageSize=1&BE={Be}&Search={Run}{filters}"));

        var result = response["Response"]!;
        // With 2 rows and a page size of 1, the page holds Math.Min(2, 1) = 1 row.
        Assert.Equal(Math.Min(rows, 1), result["Data"]!.Count());
        // With a page size of 1, TotalPages equals TotalRows: 2 rows give 2 pages. Both are
        // compared at once through one JArray.
        Assert.Equal(new JArray(rows, rows), new JArray(result["Pagination"]!["TotalRows"]!, result["Pagination"]!["TotalPages"]!));
    }
}
