/*
 * Integration tests for the vendor endpoints against a StandInsApi class fixture. xUnit creates a
 * new instance of this class for each test, so every test has its own run token, which it appends
 * to company names and e-mails and then uses as the search filter. Register signs up vendors with
 * no authorization header, and Admin logs in to get a bearer token for the approval and listing
 * calls. Mail finds the message the app wrote to the fixture's Outbox folder, and Sql inserts rows
 * directly where no endpoint creates them.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.RegularExpressions;

namespace Ixtenex.Quantum.Api.Tests;

public class VendorTests(StandInsApi standIns) : IClassFixture<StandInsApi>
{
    /// <summary>
    /// Eight hex characters from a new GUID, fixed for the life of one test instance.
    /// </summary>
    private readonly string run = Guid.NewGuid().ToString("N")[..8];

    internal static async Task<HttpClient> Admin(StandInsApi api)
    {
        var client = api.CreateClient();
        // QuantumApi.Login without credentials uses its default login, and the AccessToken in its
        // "Response" becomes the bearer header.
        client.DefaultRequestHeaders.Authorization = new("Bearer", (string?)(await QuantumApi.Json(await QuantumApi.Login(client)))["Response"]!["AccessToken"]);
        return client;
    }

    /// <summary>Registers vendor "{name} {run}" (e-mail {name}{run}@example.com) anonymously; answers its id.</summary>
    private async Task<int> Register(string name)
    {
        // A client without an authorization header, so registration works anonymously. Each vendor
        // gets exactly one bank row, which the BankCount check relies on.
        var response = await standIns.CreateClient().PostAsJsonAsync("/Vendor/UpsertVendor", new
        {
            Id = 0, CompanyName = $"{name} {run}", Country = 1, Email = $"{name}{run}@example.com",
            Body = new[] { new { BankName = "First Bank", AccountNo = "AC-1", SwiftCode = "FBANK" } },
            Attachments = new[] { new { RefNo = "TL-1", SlNo = 1, AttachType = 1 } }
        });
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        return (int)(await QuantumApi.Json(response))["Response"]!;
    }

    /// <summary>
    /// Reads every file in the outbox and keeps the one whose text starts with this run's "To:"
    /// line and contains the subject. Single throws when there is no such mail or more than one, so
    /// a duplicate mail fails the test as well.
    /// </summary>
    private string Mail(string name, string subject) => Directory.GetFiles(standIns.Outbox).Select(File.ReadAllText)
        .Single(text => text.StartsWith($"To: {name}{run}@example.com") && text.Contains($"Subject: {subject}"));

    /// <summary>
    /// Builds the upload form for one vendor (TransId) with DocType 0 and BE 1. Every file carries
    /// the same "licence" bytes and a 1-based SlNo, so names {"licence.pdf", "certificate.pdf"} get
    /// SlNo 1 and 2.
    /// </summary>
    private static MultipartFormDataContent Files(int vendor, params string[] names)
    {
        var form = new MultipartFormDataContent { { new StringContent($"{vendor}"), "TransId" }, { new StringContent("0"), "DocType" }, { new StringContent("1"), "BE" } };
        for (int i = 0; i < names.Length; i++)
        {
            form.Add(new StringContent($"{i + 1}"), $"AttachmentsRequest[{i}].SlNo");
            form.Add(new ByteArrayContent("licence"u8.ToArray()), $"AttachmentsRequest[{i}].FileContent", names[i]);
        }
        return form;
    }

    [Fact]
    public async Task UpsertVendor_mails_the_vendor_and_GetVendorApprovalPending_lists_the_registrations()
    {
        await Register("PendingA");
        await Register("PendingB");

        Assert.Contains($"PendingA {run}", Mail("PendingA", "Vendor registration received"));
        var pending = await QuantumApi.Json(await (await Admin(standIns)).GetAsync($"/Vendor/GetVendorApprovalPending?be=1&search={run}"));
        // The collection comparison is ordered, so A must be listed before B, and no other vendor
        // may match this run.
        Assert.Equal([$"PendingA {run}", $"PendingB {run}"], pending["Response"]!.Select(v => (string?)v["CompanyName"]));
        Assert.All(pending["Response"]!, v => Assert.Equal(1, (int)v["BankCount"]!));
    }

    [Fact]
    public async Task VendorApprove_mails_a_password_that_the_vendor_logs_in_with()
    {
        var id = await Register("Approved");

        var response = await (await Admin(standIns)).PostAsJsonAsync("/Vendor/VendorApprove", new { Id = id, Status = 1, BE = 1, LoginLink = "http://127.0.0.1:4200/login" });

        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        // Takes the word characters after "Password:</strong> " in the mail's HTML. With no match,
        // Groups[1] is empty and the login below fails.
        var password = Regex.Match(Mail("Approved", "Vendor registration approved"), "Password:</strong> (\\w+)").Groups[1].Value;
        // The approved vendor logs in with its e-mail address as the login name.
        Assert.Equal(HttpStatusCode.OK, (await QuantumApi.Login(standIns.CreateClient(), $"Approved{run}@example.com", password)).StatusCode);
    }

    [Fact]
    public async Task GetDefaultTagList_lists_the_countries()
    {
        // Puts two rows under TagId 8 whose names carry the run token, so the search below returns
        // just these two.
        await standIns.Sql("INSERT INTO t_m_Master (TagId, Name) VALUES (8, CONCAT('Land A ', @Run)), (8, CONCAT('Land B ', @Run))", ("@Run", run));

        var list = await QuantumApi.Json(await standIns.CreateClient().GetAsync($"/Vendor/GetDefaultTagList?TagId=8&Search={run}&BE=1&LanguageId=1"));

        Assert.Equal([$"Land A {run}", $"Land B {run}"], list["Response"]!.Select(c => (string?)c["Name"]));
    }

    [Fact]
    public async Task GetDefaultTagList_of_a_tag_without_a_list_is_not_found()
    {
        var response = await standIns.CreateClient().GetAsync("/Vendor/GetDefaultTagList?TagId=5&BE=1&LanguageId=1");

        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
    }

    [Fact]
    public async Task UploadVendorAttachments_stores_the_files_and_DeleteVendorAttachments_removes_one()
    {
        var client = standIns.CreateClient();
        var id = await Register("Files");

        Assert.Equal(HttpStatusCode.Created, (await client.PostAsync("/Vendor/UploadVendorAttachments", Files(id, "licence.pdf", "certificate.pdf"))).StatusCode);

        var details = await QuantumApi.Json(await (await Admin(standIns)).GetAsync($"/Transaction/GetTransactionDetails?id={id}&docType=0&be=1"));
        var files = details["Response"]!["Attachments"]!.Select(a => (string)a["FileName"]!).ToList();
        // Stored names keep the uploaded base name followed by an underscore, and they appear in
        // upload order.
        Assert.Collection(files, f => Assert.StartsWith("licence_", f), f => Assert.StartsWith("certificate_", f));
        var delete = new HttpRequestMessage(HttpMethod.Delete, "/Vendor/DeleteVendorAttachments")
        { Content = JsonContent.Create(new { TransId = id, DocType = 0, SlNo = 2, BE = 1, FileName = files[1] }) };
        Assert.Equal(HttpStatusCode.OK, (await client.SendAsync(delete)).StatusCode);
    }

    [Fact]
    public async Task GetPRVendorList_lists_the_vendors_that_quoted_for_the_request()
    {
        // A random header id between 1,000,000 and int.MaxValue - 1 (the upper bound is
        // exclusive), so quotation rows left by other runs are unlikely to match it.
        var pr = Random.Shared.Next(1_000_000, int.MaxValue);
        foreach (var vendor in new[] { await Register("QuoterA"), await Register("QuoterB") })
            await standIns.Sql("INSERT INTO t_t_QuotationHd (HeaderId, DocNo, Vendor, PrHeaderId, Status) VALUES (0, 'QT', @Vendor, @Pr, 1)", ("@Vendor", vendor), ("@Pr", pr));

        var list = await QuantumApi.Json(await (await Admin(standIns)).GetAsync($"/Vendor/GetPRVendorList?HeaderId_PR={pr}&BE=0"));

        Assert.Equal([$"QuoterA {run}", $"QuoterB {run}"], list["Response"]!.Select(v => (string?)v["CompanyName"]));
    }

    [Fact]
    public async Task An_email_already_registered_is_refused_by_UpsertVendor_and_CheckVendorEmail()
    {
        var client = standIns.CreateClient();
        var check = $"/Vendor/CheckVendorEmail?Email=Taken{run}@example.com&Type=1&BE=1";
        // Before registration the e-mail check passes. Afterwards the same check answers with Code
        // -2.
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync(check)).StatusCode);
        await Register("Taken");

        // A different company name with the same e-mail is refused, so the Conflict comes from the
        // e-mail alone.
        var again = await client.PostAsJsonAsync("/Vendor/UpsertVendor", new { Id = 0, CompanyName = "Other", Country = 1, Email = $"Taken{run}@example.com" });

        Assert.Equal(HttpStatusCode.Conflict, again.StatusCode);
        Assert.Equal(-2, (int)(await QuantumApi.Json(await client.GetAsync(check)))["Code"]!);
    }

    [Fact]
    public async Task UploadVendorAttachments_refuses_a_file_type_not_allowed()
    {
        var response = await standIns.CreateClient().PostAsync("/Vendor/UploadVendorAttachments", Files(1, "tool.exe"));

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        // The refusal must carry a "Message" containing this text as well as the 400 status.
        Assert.Contains("Invalid file type", (string?)(await QuantumApi.Json(response))["Message"]);
    }
}
