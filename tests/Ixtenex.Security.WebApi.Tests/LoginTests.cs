using System.Net;

namespace Ixtenex.Security.WebApi.Tests;

[Collection(nameof(SecurityApi))]
public class LoginTests(SecurityApi api)
{
    [Fact]
    public async Task GetCompany_lists_the_company_directory()
    {
        var body = await SecurityApi.Json(await api.CreateClient().GetAsync("/Login/GetCompany"));

        Assert.Contains(body["result"]!, company => (string?)company["company"] == "IxtenexSecurity");
    }

    [Fact]
    public async Task Login_gives_a_token_that_authorized_endpoints_accept()
    {
        var client = await api.AdminClient();

        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/ResponseTest/GetData")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await api.CreateClient().GetAsync("/ResponseTest/GetData")).StatusCode);
    }

    [Fact]
    public async Task Login_with_a_wrong_password_is_a_bad_request()
    {
        var response = await SecurityApi.Login(api.CreateClient(), "wrong");

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
    }
}
