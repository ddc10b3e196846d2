/*
 * Checks the login flow: the company directory, token issue and use, refusal of a wrong password,
 * and logins to companies that are either unreachable or absent from the directory.
 */
using System.Net;
using System.Net.Http.Json;

namespace Ixtenex.Security.WebApi.Tests;

[Collection(nameof(SecurityApi))]
public class LoginTests(SecurityApi api)
{
    [Fact]
    public async Task GetCompany_lists_the_company_directory()
    {
        var body = await SecurityApi.Json(await api.CreateClient().GetAsync("/Login/GetCompany"));

        // The shared setup's database is expected among the directory entries, matched on their
        // "company" field.
        Assert.Contains(body["result"]!, company => (string?)company["company"] == "IxtenexSecurity");
    }

    [Fact]
    public async Task Login_gives_a_token_that_authorized_endpoints_accept()
    {
        var client = await api.AdminClient();

        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/ResponseTest/GetData")).StatusCode);
        // The same route without a bearer header must give 401, so the 200 above comes from the
        // token.
        Assert.Equal(HttpStatusCode.Unauthorized, (await api.CreateClient().GetAsync("/ResponseTest/GetData")).StatusCode);
    }

    [Fact]
    public async Task Login_with_a_wrong_password_is_a_bad_request()
    {
        var response = await SecurityApi.Login(api.CreateClient(), "wrong");

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
    }

    [Fact]
    public async Task Login_reaches_only_a_company_of_the_directory_and_switches_no_other_request()
    {
        var client = await api.AdminClient();
        var company = "Company" + Guid.NewGuid().ToString("N");
        Task<HttpResponseMessage> Login(string database) =>
            api.CreateClient().PostAsJsonAsync("/Login/login", new { Username = "admin", Password = "Admin@123", Database = database });
        // Copies the directory row of the shared company under a fresh name and rewrites its
        // connection string to name another database. This yields a directory entry whose database
        // cannot be reached.
        await FileTests.Sql(api, "INSERT INTO t_s_Database (sDatabase, sConnection) SELECT @name, REPLACE(sConnection, 'IxtenexSecurity', 'IxtenexNone') " +
            "FROM t_s_Database WHERE sDatabase = 'IxtenexSecurity'", company);
        try
        {
            // A login to that entry is expected to fail with 500.
            Assert.Equal(HttpStatusCode.InternalServerError, (await Login(company)).StatusCode);
            // The admin client from before still gets 200, so the failed login switched no
            // database for other requests.
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/Users/GetUserDetails?userId=1")).StatusCode);
        }
        finally
        {
            // The added directory row is removed in finally, even when an assert above fails.
            await FileTests.Sql(api, "DELETE FROM t_s_Database WHERE sDatabase = @name", company);
        }
        // A name that is not in the directory at all is expected to give 404 rather than 500.
        Assert.Equal(HttpStatusCode.NotFound, (await Login("Company" + Guid.NewGuid().ToString("N"))).StatusCode);
    }
}
