/*
 * Drives the document endpoints that write RFQ and purchase-order workbooks and PDFs, and that
 * read filled-in RFQ workbooks back as quotation lines. Seed numbers all its rows with one random
 * n, and most tests start from it with an admin client. Login trades a name and password for a
 * bearer token on a fresh client. Upload posts an EPPlus workbook as a multipart file. Generated
 * turns the file link an endpoint returns into the local path that the test then opens.
 */
using System.Net;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;

namespace Ixtenex.Quantum.Api.Tests;

public class DocumentTests(StandInsApi standIns) : IClassFixture<StandInsApi>
{
    private static readonly string[] ImportColumns = ["No", "Item", "PartNo", "Description", "Manufacturer", "Model", "Type", "UOM", "ReqQty",
        "OfferedQty", "UnitPrice", "Gross", "Discount", "DiscountAmount", "Net", "Comments", "Remarks", "DeliveryDate"];

    /// <summary>A vendor with a login, an open RFQ of two lines and a confirmed order of one, all numbered n.</summary>
    private async Task<(HttpClient Admin, int N)> Seed()
    {
        // The upper bound leaves room for the rows keyed @N + 1, so no id can pass int.MaxValue.
        var n = Random.Shared.Next(1_000_000, int.MaxValue - 2);
        // One batch shares @N. The order line's Gross 62.5 is AcceptanceQty 5 × UnitPrice 12.5.
        // The vendor login stores the SHA-256 hash of Vendor@1, which the import test signs in
        // with.
        await standIns.Sql("INSERT INTO t_m_Product (Id, Code, Name) VALUES (@N, @N, 'Pipe'), (@N + 1, @N + 1, 'Valve');"
            + "INSERT INTO t_m_Vendor (Id, CompanyName, Country, Email, Status) VALUES (@N, 'Supplier', 1, 'supplier@example.test', 1);"
            + "INSERT INTO t_s_User (LoginName, Password, VendorId) VALUES (CONCAT('vendor', @N), SHA2('Vendor@1', 256), @N);"
            + "INSERT INTO t_t_PRHd (Id, DocNo, `Date`, Status) VALUES (@N, CONCAT('PR-', @N), CURDATE(), 1);"
            + "INSERT INTO t_t_RFQHd (Id, DocNo, `Date`, PRHeaderId) VALUES (@N, CONCAT('RFQ-', @N), CURDATE(), @N);"
            + "INSERT INTO t_t_RFQB (HeaderId, SlNo, Product, ReqQty) VALUES (@N, 1, @N, 5), (@N, 2, @N + 1, 3);"
            + "INSERT INTO t_t_POHd (Id, DocNo, QuotationId, Vendor, Gross, NetValue, Status) VALUES (@N, CONCAT('PO-', @N), 0, @N, 62.5, 62.5, 4);"
            + "INSERT INTO t_t_POB (HeaderId, Slno, Product, AcceptanceQty, UnitPrice, Gross) VALUES (@N, 1, @N, 5, 12.5, 62.5)", ("@N", n));
        // The returned client is signed in as admin, not as the seeded vendor.
        return (await Login("admin", "Admin@123"), n);
    }

    private async Task<HttpClient> Login(string loginName, string password)
    {
        var client = standIns.CreateClient();
        var token = (string?)(await QuantumApi.Json(await QuantumApi.Login(client, loginName, password)))["Response"]!["AccessToken"];
        client.DefaultRequestHeaders.Authorization = new("Bearer", token);
        return client;
    }

    private static async Task<(HttpResponseMessage Response, JObject Body)> Upload(HttpClient client, string url, ExcelPackage workbook)
    {
        // The workbook is saved to bytes in memory and sent as the FileContent part with file name
        // reply.xlsx.
        var form = new MultipartFormDataContent { { new ByteArrayContent(workbook.GetAsByteArray()), "FileContent", "reply.xlsx" } };
        var response = await client.PostAsync(url, form);
        return (response, await QuantumApi.Json(response));
    }

    /// <summary>
    /// Keeps only the file name from the link in Response and looks it up under
    /// Files/Documents/IxtenexQuantum, relative to the test's working directory.
    /// </summary>
    private static async Task<string> Generated(HttpResponseMessage response) =>
        Path.Combine("Files", "Documents", "IxtenexQuantum", Path.GetFileName((string)(await QuantumApi.Json(response))["Response"]!));

    [Fact]
    public async Task An_RFQ_workbook_filled_in_by_the_supplier_is_read_back_as_quotation_lines()
    {
        var (client, n) = await Seed();
        var generated = await client.GetAsync($"/Document/GenerateExcel?headerId={n}&docType=2&be=0");
        Assert.Equal(HttpStatusCode.OK, generated.StatusCode);
        using var workbook = new ExcelPackage(new FileInfo(await Generated(generated)));
        Assert.Equal($"RFQ No: RFQ-{n}", workbook.Workbook.Worksheets["RFQ"].Cells["D1"].Text);
        // K is the UnitPrice column in the import layout. The expected Gross of 62.5 is 5 × 12.5
        // for the line asking quantity 5. The unpriced second line comes back without a Gross,
        // which the check reads as 0.
        workbook.Workbook.Worksheets["RFQ"].Cells["K3"].Value = 12.5;

        var (response, body) = await Upload(client, $"/Document/ExtractExcel?docType=2&rfqNo=RFQ-{n}", workbook);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal([62.5m, 0m], body["Response"]!.Select(line => (decimal?)line["Gross"] ?? 0m));
    }

    [Fact]
    public async Task A_vendor_imports_an_RFQ_workbook_as_its_quotation()
    {
        var (_, n) = await Seed();
        using var workbook = new ExcelPackage();
        var sheet = workbook.Workbook.Worksheets.Add("RFQ");
        // The sheet is built by hand: the RFQ number goes in Q3, the headings in row 19 in
        // ImportColumns order (A to R), and one line in row 20.
        sheet.Cells["Q3"].Value = $"RFQ-{n}";
        for (var c = 0; c < ImportColumns.Length; c++)
            sheet.Cells[19, c + 1].Value = ImportColumns[c];
        // Line No 2, OfferedQty (J) 3 at UnitPrice (K) 40, so the single returned line has Gross 3
        // × 40 = 120.
        sheet.Cells["A20"].Value = 2;
        sheet.Cells["J20"].Value = 3;
        sheet.Cells["K20"].Value = 40;

        // The import is posted by the seeded vendor's own login, not by admin.
        var (response, body) = await Upload(await Login($"vendor{n}", "Vendor@1"), "/Document/ImportExcel?docType=2", workbook);

        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        Assert.Equal(120m, (decimal)body["Response"]!.Single()["Gross"]!);
    }

    [Fact]
    public async Task A_purchase_order_is_written_as_a_workbook_and_a_PDF()
    {
        var (client, n) = await Seed();

        var excel = await client.GetAsync($"/Document/GenerateExcel?headerId={n}&docType=4&be=0");
        var pdf = await client.GetAsync($"/Document/GeneratePdf?id={n}&docType=4&be=0");

        using var workbook = new ExcelPackage(new FileInfo(await Generated(excel)));
        // The order's workbook carries its DocNo in cell C2.
        Assert.Equal($"PO-{n}", workbook.Workbook.Worksheets["PO"].Cells["C2"].Text);
        // Fetching the link in Response through the API gives the same bytes as the file on disk.
        Assert.Equal(File.ReadAllBytes(await Generated(excel)), await client.GetByteArrayAsync((string)(await QuantumApi.Json(excel))["Response"]!));
        // Every PDF file begins with "%PDF", so this shows a PDF was written.
        Assert.StartsWith("%PDF", File.ReadAllText(await Generated(pdf)));
    }

    [Fact]
    public async Task A_workbook_without_the_RFQ_sheet_is_refused()
    {
        var (client, n) = await Seed();
        using var workbook = new ExcelPackage();
        workbook.Workbook.Worksheets.Add("Sheet1").Cells["A1"].Value = 1;

        var (response, body) = await Upload(client, $"/Document/ExtractExcel?docType=2&rfqNo=RFQ-{n}", workbook);

        // A workbook without the RFQ sheet comes back as 500, not 400, with a message naming the
        // sheet.
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Equal("Worksheet 'RFQ' not found in the uploaded Excel file.", (string?)body["Message"]);
    }

    [Fact]
    public async Task A_workbook_without_its_RFQ_number_is_refused_for_that_reason()
    {
        using var workbook = new ExcelPackage();
        workbook.Workbook.Worksheets.Add("RFQ").Cells["A1"].Value = 1;

        // No Seed and no rfqNo in the query; the refusal names the missing RFQ number.
        var (response, body) = await Upload(await Login("admin", "Admin@123"), "/Document/ExtractExcel?docType=RFQ", workbook);

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Equal("Please provide RFQNo.", (string?)body["Message"]);
    }

    [Fact]
    public async Task A_document_type_without_a_print_is_refused()
    {
        var (client, n) = await Seed();

        // GenerateExcel accepts docType 2, but GeneratePdf refuses it, and the message reports the
        // type as RFQ.
        var response = await client.GetAsync($"/Document/GeneratePdf?id={n}&docType=2&be=0");

        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Equal("Unsupported DocType: RFQ", (string?)(await QuantumApi.Json(response))["Message"]);
    }
}
