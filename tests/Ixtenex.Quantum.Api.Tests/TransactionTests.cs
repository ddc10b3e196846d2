/*
 * Tests of the purchase transaction flow against the stub-routed service, from a request through
 * RFQ, quotations, negotiation, order and invoice. The tests also cover deletion, the summary
 * cache, unknown document types, failed uploads and a refused Focus posting. Small helpers sign
 * clients in, send requests that must end in a given status, build multipart uploads, and find a
 * mail by recipient and subject. Vendor adds a vendor with its own login, and Quotation turns
 * fetched RFQ details into a quotation body.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace Ixtenex.Quantum.Api.Tests;

public class TransactionTests(StandInsApi standIns) : IClassFixture<StandInsApi>
{
    /// <summary>
    /// Per test, so users, vendors and document numbers made in one test never clash with those of
    /// another or of an earlier run.
    /// </summary>
    private readonly string run = Guid.NewGuid().ToString("N")[..8];

    /// <summary>
    /// The stub host writes postings to a postings folder beside the outbox, one JSON object per
    /// line in postings.jsonl.
    /// </summary>
    private string Postings => Path.Combine(Path.GetDirectoryName(standIns.Outbox)!, "postings", "postings.jsonl");

    private static async Task<HttpClient> SignIn(HttpClient client, string login, string password)
    {
        var token = (string?)(await QuantumApi.Json(await QuantumApi.Login(client, login, password)))["Response"]!["AccessToken"];
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return client;
    }

    /// <summary>
    /// Any body is sent as JSON. The status check fails with the method, path, status and response
    /// body, so a wrong answer shows why. The response must be JSON, or parsing throws.
    /// </summary>
    private static async Task<JObject> Send(HttpClient client, HttpMethod method, string path, object? body, HttpStatusCode expected)
    {
        var response = await client.SendAsync(new HttpRequestMessage(method, path) { Content = body == null ? null : JsonContent.Create(body) });
        var json = await QuantumApi.Json(response);
        Assert.True(expected == response.StatusCode, $"{method} {path}: {(int)response.StatusCode} {json}");
        return json;
    }

    /// <summary>
    /// Reads are expected to answer 200, and saves through Post to answer 201.
    /// </summary>
    private static Task<JObject> Get(HttpClient client, string path) => Send(client, HttpMethod.Get, path, null, HttpStatusCode.OK);

    private static Task<JObject> Post(HttpClient client, string path, object body) => Send(client, HttpMethod.Post, path, body, HttpStatusCode.Created);

    /// <summary>
    /// The indexed field names bind to the first element of the AttachmentsRequest list. BE, SlNo
    /// and Type are fixed at 1, and the file is sent as spec.txt holding the given text, so empty
    /// text gives an empty file.
    /// </summary>
    private static MultipartFormDataContent Upload(int transId, int docType, string content)
    {
        var form = new MultipartFormDataContent
        {
            { new StringContent(transId.ToString()), "TransId" }, { new StringContent(docType.ToString()), "DocType" },
            { new StringContent("1"), "BE" }, { new StringContent("1"), "AttachmentsRequest[0].SlNo" },
            { new StringContent("1"), "AttachmentsRequest[0].Type" }
        };
        form.Add(new StringContent(content), "AttachmentsRequest[0].FileContent", "spec.txt");
        return form;
    }

    /// <summary>The one mail to an address whose subject holds the text.</summary>
    private string Mail(string to, string subject) => Directory.GetFiles(standIns.Outbox).Select(File.ReadAllText)
        .Single(text => text.StartsWith($"To: {to}") && text.Split('\n').Any(line => line.StartsWith("Subject: ") && line.Contains(subject)));

    /// <summary>An approved vendor with its own login (the login name is the e-mail).</summary>
    private async Task<string> Vendor(string name)
    {
        // The marker makes both the company name and the address unique to this test.
        var email = $"{name}{run}@example.test";
        await standIns.Sql("INSERT INTO t_m_Vendor (CompanyName, Country, Email, Status) VALUES (@Name, 1, @Email, 1)", ("@Name", name + run), ("@Email", email));
        // INSERT…SELECT takes the vendor id and company name from the row just added, found by its
        // e-mail, and links the login to that vendor.
        await standIns.Sql("INSERT INTO t_s_User (LoginName, Password, UserName, Email, VendorId) SELECT v.Email, SHA2('Vendor@123', 256), v.CompanyName, v.Email, v.Id "
            + "FROM t_m_Vendor v WHERE v.Email = @Email", ("@Email", email));
        return email;
    }

    /// <summary>
    /// Copies the RFQ header id and number, and offers every RFQ line at its requested quantity and
    /// the given unit price. TransId 0 makes a new quotation, and an existing id revises it.
    /// </summary>
    private static object Quotation(int transId, JObject rfq, decimal price) => new
    {
        TransId = transId, HeaderId = (int)rfq["Header"]![0]!["Id"]!, RFQNo = (string?)rfq["Header"]![0]!["DocNo"], Date = "2025-01-12",
        PaymentTerms = "30 days", TaxRate = 5m, Draft = false,
        Body = rfq["Body"]!.Select(line => new { Slno = (int)line["SlNo"]!, Product = (int)line["Product"]!, OfferedQty = (decimal)line["ReqQty"]!, UnitPrice = price })
    };

    [Fact]
    public async Task A_purchase_request_is_taken_through_RFQ_quotations_and_order_to_an_invoice()
    {
        var requesterEmail = $"req{run}@example.test";
        await standIns.Sql("INSERT INTO t_s_User (LoginName, Password, UserName, Email) VALUES (@Login, SHA2('Req@123', 256), 'Requester', @Email)",
            ("@Login", "req" + run), ("@Email", requesterEmail));
        // The tuple is evaluated from left to right, so acme is inserted before bolt.
        var (acme, bolt) = (await Vendor("acme"), await Vendor("bolt"));
        var requester = await SignIn(standIns.CreateClient(), "req" + run, "Req@123");
        var admin = await SignIn(standIns.CreateClient(), "admin", "Admin@123");
        var acmeClient = await SignIn(standIns.CreateClient(), acme, "Vendor@123");
        var boltClient = await SignIn(standIns.CreateClient(), bolt, "Vendor@123");

        // Purchase request: a number, a draft with an attachment, then submitted (RFQ issued, vendors mailed).
        Assert.StartsWith("PR-", (string?)(await Get(requester, "/Transaction/GetDocNo?docType=1&bE=1&type=1"))["Response"]![0]!["DocNo"]);
        // The request starts as a draft; the same object, changed with `with`, is later sent again
        // to submit it.
        var request = new
        {
            TransId = 0, Date = "2025-01-10", Priority = 1, Remarks = "Laptops " + run, Draft = true, ExpectedDeliveryDate = "2025-02-15", BE = 1,
            Body = new[] { new { Product = 11, Description = "14in laptop", Qty = 5m }, new { Product = 12, Description = "27in monitor", Qty = 5m } }
        };
        var pr = (int)(await Post(requester, "/Transaction/UpsertPurchaseRequest", request))["Response"]!;
        // The attachment goes on the draft, and the details after submission must still list it.
        var upload = await requester.PostAsync("/Transaction/UploadTransactionAttachments", Upload(pr, 1, "specification"));
        Assert.Equal(HttpStatusCode.Created, upload.StatusCode);
        Assert.Contains("submitted; RFQ", (string?)(await Post(requester, "/Transaction/UpsertPurchaseRequest", request with { TransId = pr, Draft = false }))["Message"]);
        var prDetails = (await Get(requester, $"/Transaction/GetTransactionDetails?id={pr}&docType=1&be=1"))["Response"]!;
        Assert.Single(prDetails["Attachments"]!);
        // Submission issues an RFQ, and its id is read from the request's header.
        var rfqId = (int)prDetails["Header"]![0]!["RFQId"]!;
        Assert.Contains(prDetails["Header"]![0]!["DocNo"]!.ToString(), (string?)(await Get(requester, "/Transaction/GetTransactionList?docType=1&BE=1"))["Response"]!.ToString());
        Assert.Contains("Request for quotation", Mail(acme, "Request for quotation"));

        // Quotations from both vendors; the requester hears of each.
        Assert.Contains(rfqId.ToString(), (await Get(acmeClient, "/Transaction/GetTransactionSummary?DocType=2&Be=1&PageNumber=1&PageSize=50"))["Response"]!.ToString());
        var rfq = (JObject)(await Get(acmeClient, $"/Transaction/GetTransactionDetails?id={rfqId}&docType=2&be=1"))["Response"]!;
        // Acme offers 900 and Bolt 850 per unit.
        var acmeQuote = (int)(await Post(acmeClient, "/Transaction/UpsertQuotation", Quotation(0, rfq, 900)))["Response"]!;
        var boltQuote = (int)(await Post(boltClient, "/Transaction/UpsertQuotation", Quotation(0, rfq, 850)))["Response"]!;
        // Each quotation mails the requester, and the unique address makes the count exactly this
        // test's two mails.
        Assert.Equal(2, Directory.GetFiles(standIns.Outbox).Select(File.ReadAllText).Count(text => text.StartsWith($"To: {requesterEmail}")));

        // Negotiation: Acme is asked, revises its price; the first offer stays as revision 0.
        await Post(admin, "/Transaction/NegotiateQuotation", new { Id = acmeQuote, BE = 1, Comments = "Can you go below 850?" });
        Assert.Contains("below 850", Mail(acme, "Negotiation on quotation"));
        Assert.Single((await Get(admin, $"/Transaction/GetNegotiationRemarks?transid={acmeQuote}&bE=1"))["Response"]!);
        // Revising with Acme's existing id at 800 makes revision 1. The history lists the newest
        // first, so 1 comes before 0.
        await Post(acmeClient, "/Transaction/UpsertQuotation", Quotation(acmeQuote, rfq, 800));
        var history = (await Get(admin, $"/Transaction/GetQuotationHistory?Id={acmeQuote}&Be=1&PageNumber=1&PageSize=10"))["Response"]!;
        Assert.Equal(new[] { 1, 0 }, history.Select(row => (int)row["Revision"]!));
        // The list of document type 5 for the quotation holds both revisions.
        Assert.Equal(2, (await Get(admin, $"/Transaction/GetTransactionList?docType=5&BE=1&TransId={acmeQuote}"))["Response"]!.Count());
        // Revision 0 still carries the first price of 900.
        Assert.Equal(900m, (decimal)(await Get(admin, $"/Transaction/GetTransactionDetails?id={acmeQuote}&docType=5&be=1&revision=0"))["Response"]!["Body"]![0]!["UnitPrice"]!);

        // Approval and rejection, the analysis, and the winning lines, which become a purchase order.
        await Post(admin, "/Transaction/RejectQuotation", new { Id = boltQuote, BE = 1, Remarks = "Late delivery", ActionType = false });
        Assert.Contains("Late delivery", Mail(bolt, "rejected"));
        await Post(admin, "/Transaction/RejectQuotation", new { Id = acmeQuote, BE = 1, Remarks = "Best offer", ActionType = true });
        var analysis = (await Get(admin, $"/Transaction/GetQuotationAnalysis?headerId_PR={pr}&be=1"))["Response"]!;
        // The analysis lists the approved Acme quotation first.
        Assert.Equal(acmeQuote, (int)analysis["Quotations"]![0]!["QuotationId"]!);
        // For each item the Acme offer is taken, and a null quantity is sent for each one.
        var winning = analysis["Items"]!.Select(item => item["Offers"]!.First(offer => (int)offer["QuotationId"]! == acmeQuote)).Select(offer => new { Id = (int)offer["Id"]!, Qty = (decimal?)null });
        // Saving the winning lines creates the purchase order, whose id is returned.
        var po = (int)(await Post(admin, "/Transaction/UpdateWinningQuotation?be=1", winning))["Response"]!;
        Assert.Contains("has been selected", Mail(acme, "selected"));
        Assert.Contains(po.ToString(), (await Get(admin, $"/Transaction/GetTransactionList?docType=4&BE=1&TransId={pr}"))["Response"]!.ToString());

        // The order: changed, approved, amended, confirmed (posted to Focus and issued to the vendor).
        var lines = (await Get(admin, $"/Transaction/GetTransactionDetails?id={po}&docType=4&be=1"))["Response"]!["Body"]!;
        // The totals agree with the lines: two lines of 4.5 × 800 = 3,600 give a gross of 7,200, a
        // 5% tax of 360 and a net of 7,560.
        await Post(admin, "/Transaction/UpdatePurchaseOrder", new
        {
            TransId = po, BE = 1, DeliveryLocation = "Dock 2", TaxRate = 5m, Gross = 7200m, Tax = 360m, NetValue = 7560m,
            Body = lines.Select(line => new { BodyId = (int)line["Id"]!, Slno = (int)line["Slno"]!, Product = (int)line["Product"]!, AcceptanceQty = 4.5m, UnitPrice = 800m, Gross = 3600m })
        });
        await Post(admin, "/Transaction/ProccessPurchaseOrder", new { Id = po, BE = 1, Type = 1 });
        Assert.Contains("amendment 1", (string?)(await Post(admin, "/Transaction/AmendmentPurchaseOrder", new { TransId = po, BE = 1 }))["Message"]);
        // Code 1 marks a confirmation whose Focus posting went through, unlike the −6 of the
        // refused posting below.
        Assert.Equal(1, (int)(await Post(admin, "/Transaction/ProccessPurchaseOrder", new { Id = po, BE = 1, Remarks = "Issue", Type = 4 }))["Code"]!);
        // The posting line records the order id and document type 4 as strings.
        Assert.Contains($"\"transId\":\"{po}\",\"docType\":\"4\"", File.ReadAllText(Postings));
        // The order mail shows the net value of 7,560 with a thousands separator and two decimals.
        Assert.Contains("7,560.00", Mail(acme, "Purchase order"));

        // Invoice: requested from the vendor, who sends it; the requester is told.
        await Post(admin, "/Transaction/InvoiceRequest", new { Link = "http://127.0.0.1:4200/invoices", BE = 1, IdCollection = new[] { new { Id = po } } });
        Assert.Contains("http://127.0.0.1:4200/invoices", Mail(acme, "Invoice request"));
        // The vendor's client sends the invoice for the order, and the requester is then mailed
        // about it.
        await Post(acmeClient, "/Transaction/UpdatePurchaseInvoice", new { TransId = po, BE = 1, Attachments = new[] { new { PINo = 7001, PIDate = "2025-02-20", FileName = "inv.pdf", SLNo = 1 } } });
        Assert.Contains("1 invoice(s)", Mail(requesterEmail, "Invoice received"));
        // The large page size keeps the order on page 1, and Single picks it out by id.
        var order = (await Get(acmeClient, "/Transaction/GetTransactionSummary?DocType=4&Be=1&PageNumber=1&PageSize=1000"))["Response"]!.Single(row => (int)row["Id"]! == po);
        Assert.Equal(("Confirmed", 1, 7560m), ((string?)order["StatusName"], (int)order["InvoiceCount"]!, (decimal)order["NetValue"]!));
        Assert.Contains("Purchase Invoice", (await Get(admin, "/Transaction/GetDocList?Type=1&BE=1"))["Response"]!.ToString());
    }

    [Fact]
    public async Task DeleteTransaction_deletes_a_draft_purchase_request_and_posts_the_deletion_to_Focus()
    {
        var client = await SignIn(standIns.CreateClient(), "admin", "Admin@123");
        // A minimal draft request with one line is enough to delete.
        var pr = (int)(await Post(client, "/Transaction/UpsertPurchaseRequest",
            new { TransId = 0, Date = "2025-01-10", Draft = true, BE = 1, Body = new[] { new { Product = 11, Qty = 1m } } }))["Response"]!;

        await Send(client, HttpMethod.Delete, "/Transaction/DeleteTransaction", new { DocType = 1, BE = 1, IdCollection = new[] { new { Id = pr } } }, HttpStatusCode.OK);

        // Once deleted, the request's details can no longer be read.
        await Send(client, HttpMethod.Get, $"/Transaction/GetTransactionDetails?id={pr}&docType=1&be=1", null, HttpStatusCode.BadRequest);
        // The expected fragment of the posting line: the deletion route followed by the request's
        // id as a string.
        var posted = $"\"route\":\"quantum/deleteinfocusquantumtransaction\",\"query\":{{\"transId\":\"{pr}\"";
        // The posting may be written after the delete has returned, so the file is polled up to 50
        // times at 100 ms, about five seconds, before the final check.
        for (var wait = 0; wait < 50 && !(File.Exists(Postings) && File.ReadAllText(Postings).Contains(posted)); wait++)
            await Task.Delay(100);
        Assert.Contains(posted, File.ReadAllText(Postings));
    }

    [Fact]
    public async Task A_cached_summary_answers_only_the_business_entity_it_was_made_for()
    {
        var client = await SignIn(standIns.CreateClient(), "admin", "Admin@123");
        // The upper bound of int.MaxValue − 1 keeps be + 1 from overflowing.
        var be = Random.Shared.Next(1_000_000, int.MaxValue - 1);
        var pr = (int)(await Post(client, "/Transaction/UpsertPurchaseRequest",
            new { TransId = 0, Date = "2025-01-10", Draft = true, BE = be, Body = new[] { new { Product = 11, Qty = 1m } } }))["Response"]!;
        // RefreshFlag=true builds the summary from the database, so the new draft is listed.
        Assert.Contains(pr.ToString(), (await Get(client, $"/Transaction/GetTransactionSummary?DocType=1&Be={be}&RefreshFlag=true"))["Response"]!.ToString());

        // A cached read for the next entity must not return the rows cached for be.
        var other = (await Get(client, $"/Transaction/GetTransactionSummary?DocType=1&Be={be + 1}&RefreshFlag=false"))["Response"]!;

        Assert.DoesNotContain(other, row => (int?)row["Id"] == pr);
    }

    [Fact]
    public async Task An_unknown_document_type_is_refused()
    {
        var client = await SignIn(standIns.CreateClient(), "admin", "Admin@123");

        // Document type 9 is refused by both the summary and the details, with code −5.
        var summary = await Send(client, HttpMethod.Get, "/Transaction/GetTransactionSummary?DocType=9&Be=1", null, HttpStatusCode.BadRequest);
        await Send(client, HttpMethod.Get, "/Transaction/GetTransactionDetails?id=1&docType=9&be=1", null, HttpStatusCode.BadRequest);

        Assert.Equal((-5, "Please provide valid DocType."), ((int)summary["Code"]!, (string?)summary["Message"]));
    }

    [Fact]
    public async Task A_document_type_without_a_list_or_a_deletion_is_not_found()
    {
        var client = await SignIn(standIns.CreateClient(), "admin", "Admin@123");

        // Type 2 has no list and type 3 no deletion, so each is answered 404.
        await Send(client, HttpMethod.Get, "/Transaction/GetTransactionList?docType=2&BE=1", null, HttpStatusCode.NotFound);
        await Send(client, HttpMethod.Delete, "/Transaction/DeleteTransaction", new { DocType = 3, BE = 1, IdCollection = new[] { new { Id = 1 } } }, HttpStatusCode.NotFound);
    }

    [Fact]
    public async Task An_upload_whose_files_all_fail_is_refused_with_the_failure_of_each_file()
    {
        var client = await SignIn(standIns.CreateClient(), "admin", "Admin@123");

        // An empty file content makes the only file fail, so the whole upload is refused with −6
        // and the failure of each file.
        var response = await client.PostAsync("/Transaction/UploadTransactionAttachments", Upload(1, 1, ""));

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        var body = await QuantumApi.Json(response);
        Assert.Equal((-6, "Uploading File(s) Failed"), ((int)body["Code"]!, (string?)body["Message"]));
        Assert.Contains("The file is empty", body["Response"]![0]!["OutputMessage"]!.ToString());
    }

    [Fact]
    public async Task A_confirmed_order_that_Focus_refuses_is_kept_and_reported_as_partly_done()
    {
        var email = await Vendor("focus");
        // The order row is inserted directly, with a doc number made from the marker, so it can be
        // found by search.
        await standIns.Sql("INSERT INTO t_t_POHd (DocNo, QuotationId, Vendor, BE) SELECT @DocNo, 0, v.Id, 1 FROM t_m_Vendor v WHERE v.Email = @Email",
            ("@DocNo", "POT-" + run), ("@Email", email));
        // A separate host whose every HttpClient is answered 503; the using declaration disposes
        // it at the end of the test.
        using var focusDown = new WebApplicationFactory<Program>().WithWebHostBuilder(host => host.ConfigureServices(services =>
            services.ConfigureHttpClientDefaults(client => client.ConfigurePrimaryHttpMessageHandler(() => new Unavailable()))));
        var client = await SignIn(focusDown.CreateClient(), "admin", "Admin@123");
        var po = (int)(await Get(client, $"/Transaction/GetTransactionList?docType=4&BE=1&Search=POT-{run}"))["Response"]![0]!["Id"]!;

        // Type 4 confirms the order, and the posting to Focus fails.
        var body = await Post(client, "/Transaction/ProccessPurchaseOrder", new { Id = po, BE = 1, Type = 4 });

        // The answer is −6 with the partial-success message, and the order id is still returned.
        Assert.Equal((-6, "Saved Successfully. But failed Posting to Focus.", po), ((int)body["Code"]!, (string?)body["Message"], (int)body["Response"]!));
        // The order keeps status 4 even though the posting failed.
        Assert.Equal(4, (int)(await Get(client, $"/Transaction/GetTransactionDetails?id={po}&docType=4&be=1"))["Response"]!["Header"]![0]!["Status"]!);
    }

    /// <summary>Focus (and every other outside service) answering 503.</summary>
    private sealed class Unavailable : HttpMessageHandler
    {
        /// <summary>
        /// Every request, whatever its target, gets a new empty 503 response.
        /// </summary>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
            Task.FromResult(new HttpResponseMessage(HttpStatusCode.ServiceUnavailable));
    }
}
