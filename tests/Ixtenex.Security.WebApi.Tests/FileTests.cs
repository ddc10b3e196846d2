/*
 * Exercises the file endpoints through the shared SecurityApi host. Form builds multipart bodies
 * whose parts carry text derived from each file name. Sql reads the service's own database
 * directly, so a test can find the row an upload wrote. Every file name is a fresh GUID, so rows
 * from earlier runs never match. The download test takes the new id from the table by name rather
 * than from the upload response.
 */
using System.Net;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;

namespace Ixtenex.Security.WebApi.Tests;

[Collection(nameof(SecurityApi))]
public class FileTests(SecurityApi api)
{
    /// <summary>
    /// Runs a text command with @name bound, on the service's database; answers the first cell.
    /// </summary>
    internal static async Task<object?> Sql(SecurityApi api, string text, string name)
    {
        // The connection string is read from the host's own configuration under "DBConnection", so
        // the query hits the database the service under test uses. The await using closes the
        // connection when the method returns.
        await using var connection = new MySqlConnection(api.Services.GetRequiredService<IConfiguration>().GetConnectionString("DBConnection"));
        await connection.OpenAsync();
        var command = new MySqlCommand(text, connection);
        command.Parameters.AddWithValue("@name", name);
        // ExecuteScalarAsync answers the first column of the first row, or null when no row
        // matches; the refusal test relies on that null.
        return await command.ExecuteScalarAsync();
    }

    internal static MultipartFormDataContent Form(string field, params string[] names)
    {
        var form = new MultipartFormDataContent();
        // Each part is sent under the form field name, with the file name as its file name and
        // "content of " plus that name as its body. For example, "a.txt" is sent as "content of
        // a.txt", which lets the download test predict the bytes. No names gives an empty form.
        foreach (var name in names)
            form.Add(new StringContent("content of " + name), field, name);
        return form;
    }

    [Fact]
    public async Task Upload_a_file_then_download_it_by_id()
    {
        var client = api.CreateClient();
        var name = Guid.NewGuid().ToString("N") + ".txt";

        Assert.Equal(HttpStatusCode.Created, (await client.PostAsync("/File/UploadFile", Form("file", name))).StatusCode);
        // The upload is only known to have succeeded through its status, so the id is looked up by
        // the unique file name.
        var id = Convert.ToInt32(await Sql(api, "SELECT iId FROM t_m_File WHERE sFileName = @name", name));

        var download = await client.GetAsync($"/File/DownloadFile/{id}");
        Assert.Equal(name, download.Content.Headers.ContentDisposition!.FileName);
        Assert.Equal("content of " + name, await download.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Bulk_upload_records_every_file()
    {
        var names = new[] { Guid.NewGuid().ToString("N") + ".pdf", Guid.NewGuid().ToString("N") + ".png" };

        Assert.Equal(HttpStatusCode.OK, (await api.CreateClient().PostAsync("/File/UploadBulkFiles", Form("files", names))).StatusCode);
        foreach (var name in names)
            Assert.NotNull(await Sql(api, "SELECT iId FROM t_m_File WHERE sFileName = @name", name));
    }

    [Fact]
    public async Task Bulk_upload_refuses_a_file_type_not_allowed_and_an_unknown_id_is_not_found()
    {
        var client = api.CreateClient();
        var name = Guid.NewGuid().ToString("N") + ".exe";

        var refused = await client.PostAsync("/File/UploadBulkFiles", Form("files", name));
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        Assert.Contains("is not allowed", await refused.Content.ReadAsStringAsync());
        Assert.Null(await Sql(api, "SELECT iId FROM t_m_File WHERE sFileName = @name", name));
        // int.MaxValue serves as an id that no stored file is expected to have.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/File/DownloadFile/{int.MaxValue}")).StatusCode);
    }
}
