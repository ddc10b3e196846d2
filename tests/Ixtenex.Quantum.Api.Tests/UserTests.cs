/*
 * Integration tests that drive the user endpoints over HTTP and check status codes and JSON
 * bodies, read through QuantumApi.Json under the "Response" key. Every test gets its client from
 * the shared QuantumApi fixture and relies on the administrator rights and screens already present
 * in its database. AddUser creates a fresh user with a random login, so tests that share that
 * database never collide. A typical test adds a user, reads it back through summary, details or
 * login, and then changes or deletes it.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace Ixtenex.Quantum.Api.Tests;

/// <summary>
/// The collection attribute makes every class in this collection share one QuantumApi instance and
/// its data, so names and logins are made unique per call instead of being cleaned up.
/// </summary>
[Collection(nameof(QuantumApi))]
public class UserTests(QuantumApi api)
{
    /// <summary>
    /// Adds a user with a time zone and the administrator role; answers its id and login name.
    /// </summary>
    private static async Task<(int Id, string LoginName)> AddUser(HttpClient client)
    {
        // The "N" format gives 32 hex digits without hyphens, and the first ten are kept, so a
        // login looks like "user" plus 10 hex characters, 14 in all. The "user" prefix also makes
        // every such login match the summary search "search=user" further down.
        var login = "user" + Guid.NewGuid().ToString("N")[..10];
        var response = await client.PostAsJsonAsync("/User/UpsertUser", new
        {
            Id = 0, LoginName = login, Password = "First@123", Mobile = "0501234567", Role = 1, UserType = 1,
            Email = login + "@example.com", UserName = "User " + login, TimeZone = 6
        });
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        // The new id comes back as the bare "Response" value, and the int cast throws if the value
        // is missing or not numeric.
        return ((int)(await QuantumApi.Json(response))["Response"]!, login);
    }

    [Fact]
    public async Task Screens_and_actions_of_the_administrator_come_from_the_shipped_rights()
    {
        // A client with no arguments is the fixture's default login, which these tests treat as
        // the administrator.
        var client = await api.AuthorizedClient();
        // Both the full screen list and the caller's own screen list must contain the same two
        // screen names.
        foreach (var path in new[] { "/User/GetScreens", "/User/GetUserScreens" })
        {
            var screens = (JArray)(await QuantumApi.Json(await client.GetAsync(path)))["Response"]!;
            Assert.Contains(screens, s => (string?)s["ScreenName"] == "Users");
            Assert.Contains(screens, s => (string?)s["ScreenName"] == "Purchase Order");
        }
        var actions = (JArray)(await QuantumApi.Json(await client.GetAsync("/User/GetUserAction?screenId=3")))["Response"]!;
        // Assert.Equal on two sequences also compares their order, so screen 3 must return exactly
        // these four actions in this sequence.
        Assert.Equal(new[] { "View", "Add", "Edit", "Delete" }, actions.Select(a => (string)a["ActionName"]!));
        // A menu group offers no action, so the administrator has none there.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/User/GetUserAction?screenId=2")).StatusCode);
    }

    [Fact]
    public async Task GetTimeZone_and_GetRole_list_the_choices_of_the_user_form()
    {
        var client = await api.AuthorizedClient();
        // Every returned zone name must contain "Time" (case-sensitive). Requiring more than one
        // match shows that the search filters a list rather than returning a single row.
        var zones = (JArray)(await QuantumApi.Json(await client.GetAsync("/User/GetTimeZone?type=1&search=Time")))["Response"]!;
        Assert.True(zones.Count > 1);
        Assert.All(zones, z => Assert.Contains("Time", (string)z["Name"]!));
        var role = "Role" + Guid.NewGuid().ToString("N")[..8];
        // The result of creating the role is not checked here; if creation fails, the Contains
        // check on the role name below fails instead.
        await client.PostAsJsonAsync("/Role/UpsertRole", new { Id = 0, Name = role, Details = new[] { new { ScreenId = 3, ActionId = 1 } } });
        var roles = (JArray)(await QuantumApi.Json(await client.GetAsync("/User/GetRole")))["Response"]!;
        Assert.Contains(roles, r => (string?)r["Name"] == "Administrator");
        Assert.Contains(roles, r => (string?)r["Name"] == role);
    }

    [Fact]
    public async Task UpsertUser_adds_a_user_that_summary_details_and_login_show_and_refuses_a_taken_login()
    {
        var client = await api.AuthorizedClient();
        var (id, login) = await AddUser(client);
        // A second user guarantees at least two logins match "user". With pageSize=1, page one
        // then holds one row and there are at least two pages, for example 2 matches / 1 per page
        // = 2 pages. The check is ">=" because users from other tests match too.
        await AddUser(client);

        var summary = (await QuantumApi.Json(await client.GetAsync("/User/GetUserSummary?pageNo=1&pageSize=1&search=user")))["Response"]!;
        Assert.Single((JArray)summary["Data"]!);
        Assert.True((int)summary["Pagination"]!["TotalPages"]! >= 2);
        // Searching for the full unique login must return exactly one row; Single throws on zero
        // or several.
        var found = (JArray)(await QuantumApi.Json(await client.GetAsync($"/User/GetUserSummary?pageNo=1&pageSize=10&search={login}")))["Response"]!["Data"]!;
        Assert.Equal(id, (int)found.Single()["Id"]!);

        var details = (await QuantumApi.Json(await client.GetAsync($"/User/GetUserDetails?id={id}")))["Response"]![0]!;
        // The TimeZone value 6 and Role value 1 sent by AddUser must come back as these display
        // names.
        Assert.Equal("Gulf Standard Time (Dubai, Muscat)", (string?)details["TimeZoneName"]);
        Assert.Equal("Administrator", (string?)details["RoleName"]);
        // A successful login with the password from AddUser shows that the password was stored for
        // the new login.
        Assert.Equal(HttpStatusCode.OK, (await QuantumApi.Login(client, login, "First@123")).StatusCode);

        // The e-mail differs from the first user's, so the Conflict can only come from the
        // repeated login name.
        var taken = await client.PostAsJsonAsync("/User/UpsertUser", new { Id = 0, LoginName = login, Password = "x", Role = 1, UserType = 1, Email = "other" + login + "@example.com" });
        Assert.Equal(HttpStatusCode.Conflict, taken.StatusCode);
        // An id that matches no user is answered with BadRequest, not NotFound.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("/User/GetUserDetails?id=2147483647")).StatusCode);
    }

    [Fact]
    public async Task UploadUserFiles_stores_photo_and_signature_that_DeleteUserFile_removes()
    {
        var client = await api.AuthorizedClient();
        var (id, _) = await AddUser(client);
        // Builds file parts from UTF-8 text so that their bytes can be compared with the stored
        // file later.
        static ByteArrayContent File(string text) => new(System.Text.Encoding.UTF8.GetBytes(text));
        // The indexed names bind to a list: each FieldType goes with the file that has the same
        // index, so the photo is index 0 and the signature index 1.
        var form = new MultipartFormDataContent
        {
            { new StringContent("File_Image"), "userFiles[0].FieldType" }, { File("photo"), "userFiles[0].FileContent", "photo.png" },
            { new StringContent("File_Signature"), "userFiles[1].FieldType" }, { File("sign"), "userFiles[1].FileContent", "sign.jpg" }
        };
        Assert.Equal(HttpStatusCode.Created, (await client.PostAsync($"/User/UploadUserFiles?id={id}", form)).StatusCode);

        var details = (await QuantumApi.Json(await client.GetAsync($"/User/GetUserDetails?id={id}")))["Response"]![0]!;
        var image = (string)details["Image"]!;
        // The stored name is a generated name, not the uploaded "photo.png", so the test reads it
        // from "Image" and checks that ImagePath ends with the fixed subfolder plus that name. The
        // signature's stored name starts with "sign_".
        Assert.EndsWith("/IxtenexQuantum/" + image, (string?)details["ImagePath"]);
        Assert.StartsWith("sign_", (string?)details["Signature"]);
        // The files sit on disk under the configured DocumentSettings:UserFilePath plus a fixed
        // subfolder, and this is read from the app's own configuration.
        var folder = Path.Combine(api.Services.GetRequiredService<IConfiguration>()["DocumentSettings:UserFilePath"]!, "IxtenexQuantum");
        Assert.Equal("photo", System.IO.File.ReadAllText(Path.Combine(folder, image)));

        // HttpClient.DeleteAsync cannot send a body, so the DELETE with its JSON body is built as
        // an HttpRequestMessage.
        var delete = new HttpRequestMessage(HttpMethod.Delete, "/User/DeleteUserFile") { Content = JsonContent.Create(new { Id = id, FileName = image, FieldType = "File_Image" }) };
        Assert.Equal(HttpStatusCode.OK, (await client.SendAsync(delete)).StatusCode);
        // The delete must remove the file from disk and also clear the user's Image field to JSON
        // null.
        Assert.False(System.IO.File.Exists(Path.Combine(folder, image)));
        details = (await QuantumApi.Json(await client.GetAsync($"/User/GetUserDetails?id={id}")))["Response"]![0]!;
        Assert.Equal(JTokenType.Null, details["Image"]!.Type);
        // Nothing deletes the signature through the API, so the test removes its file directly.
        System.IO.File.Delete(Path.Combine(folder, (string)details["Signature"]!));

        // A file that cannot be stored (an empty one) is refused rather than reported as saved.
        var empty = new MultipartFormDataContent { { new StringContent("File_Image"), "userFiles[0].FieldType" }, { File(""), "userFiles[0].FileContent", "empty.png" } };
        var refused = await client.PostAsync($"/User/UploadUserFiles?id={id}", empty);
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        // Besides the 400 status, the body's Code must be -6.
        Assert.Equal(-6, (int)(await QuantumApi.Json(refused))["Code"]!);
    }

    [Fact]
    public async Task UpdateUserPassword_and_UpdatePassword_change_the_password_that_login_takes()
    {
        var admin = await api.AuthorizedClient();
        var (id, login) = await AddUser(admin);
        // The passwords travel in the form body, not in the address.
        static FormUrlEncodedContent Form(params (string Name, string Value)[] fields) => new(fields.Select(field => KeyValuePair.Create(field.Name, field.Value)));
        // An administrator sets another user's password without knowing the old one.
        Assert.Equal(HttpStatusCode.Created, (await admin.PostAsync($"/User/UpdateUserPassword?userId={id}", Form(("password", "Second@123")))).StatusCode);

        // Signing in with the new password through a fresh client proves that the reset took
        // effect.
        var user = await api.AuthorizedClient(login, "Second@123");
        // A wrong old password is refused and leaves the password unchanged, so the next call with
        // the right old password still succeeds.
        Assert.Equal(HttpStatusCode.BadRequest, (await user.PostAsync("/User/UpdatePassword", Form(("oldPassword", "Wrong@123"), ("newPassword", "Third@123")))).StatusCode);
        Assert.Equal(HttpStatusCode.Created, (await user.PostAsync("/User/UpdatePassword", Form(("oldPassword", "Second@123"), ("newPassword", "Third@123")))).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await QuantumApi.Login(user, login, "Third@123")).StatusCode);
        // After the change the previous password no longer logs in.
        Assert.Equal(HttpStatusCode.BadRequest, (await QuantumApi.Login(user, login, "Second@123")).StatusCode);
    }

    [Fact]
    public async Task UpsertUserDocMap_keeps_one_level_per_document_type_of_the_user()
    {
        var admin = await api.AuthorizedClient();
        var (_, login) = await AddUser(admin);
        // The document map belongs to the signed-in user, so these calls go through the new user's
        // own client.
        var user = await api.AuthorizedClient(login, "First@123");
        var first = await user.PostAsJsonAsync("/User/UpsertUserDocMap", new { DocType = 4, Level = 1 });
        Assert.Equal(HttpStatusCode.Created, first.StatusCode);
        var second = await QuantumApi.Json(await user.PostAsJsonAsync("/User/UpsertUserDocMap", new { DocType = 4, Level = 2 }));
        // Posting the same DocType with a different Level returns the same id, so the existing row
        // is updated and no second row is added.
        Assert.Equal((int)(await QuantumApi.Json(first))["Response"]!, (int)second["Response"]!);
    }

    [Fact]
    public async Task DeleteUser_removes_users_but_not_the_caller()
    {
        var client = await api.AuthorizedClient();
        var (id, login) = await AddUser(client);
        // The body is an array of ids. A new request is built for each send because an
        // HttpRequestMessage cannot be sent twice.
        HttpRequestMessage Delete(int userId) => new(HttpMethod.Delete, "/User/DeleteUser") { Content = JsonContent.Create(new[] { new { Id = userId } }) };
        // The test treats id 1 as the calling administrator's own account, which cannot be
        // deleted.
        Assert.Equal(HttpStatusCode.Conflict, (await client.SendAsync(Delete(1))).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await client.SendAsync(Delete(id))).StatusCode);
        // Deleting an id that is already gone is refused with BadRequest.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.SendAsync(Delete(id))).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await QuantumApi.Login(client, login, "First@123")).StatusCode);
    }
}
