/*
 * Integration tests for the employee endpoints of the security API, run through the shared
 * SecurityApi collection fixture with an administrator client. Results are read through
 * SecurityApi.Json under the "result" key, usually as an array whose first row is the saved
 * employee. Employee builds the request body, and FileTests supplies the multipart form and the
 * raw SQL helper. Names and ids are randomized because all tests in the collection share one
 * database.
 */
using System.Net;
using System.Net.Http.Json;

namespace Ixtenex.Security.WebApi.Tests;

[Collection(nameof(SecurityApi))]
public class EmployeeTests(SecurityApi api)
{
    /// <summary>
    /// Builds the employee body with field names that must match the API's JSON. An id of 0 creates
    /// a new employee, and any other id updates that employee.
    /// </summary>
    private static object Employee(int id, string name) => new
    {
        iId = id, sName = name, dDob = "1990-05-17", sAddress = "1 Main St", iCityId = 1, iCountryId = 1, iPinCode = 560001,
        dDateofJoining = "2020-01-06", iDepartmentId = 1, nPreviousSalary = 1000.5m, nCurrentSalary = 2000m
    };

    [Fact]
    public async Task Upsert_an_employee_then_list_and_get_it()
    {
        var client = await api.AdminClient();
        var name = "Employee " + Guid.NewGuid().ToString("N");

        var created = await client.PostAsJsonAsync("/Employee/UpsertEmployee", Employee(0, name));
        Assert.Equal(HttpStatusCode.Created, created.StatusCode);
        // The saved row is echoed back, so fields such as the pin code can be checked without a
        // second read.
        var row = (await SecurityApi.Json(created))["result"]![0]!;
        Assert.Equal(560001, (int)row["iPinCode"]!);

        var all = await SecurityApi.Json(await client.GetAsync("/Employee/GetEmployees"));
        Assert.Contains(all["result"]!, employee => (string?)employee["sName"] == name);
        var one = await SecurityApi.Json(await client.GetAsync($"/Employee/GetEmployeebyId?id={row["iId"]}"));
        Assert.Equal(name, (string?)one["result"]![0]!["sName"]);
    }

    [Fact]
    public async Task Duplicate_employee_conflicts_and_unknown_id_is_refused()
    {
        var client = await api.AdminClient();
        var name = "Employee " + Guid.NewGuid().ToString("N");
        // The first insert is not checked; only the repeat below matters.
        await client.PostAsJsonAsync("/Employee/UpsertEmployee", Employee(0, name));

        // The same name with id 0 again is a Conflict, so employee names must be unique.
        Assert.Equal(HttpStatusCode.Conflict, (await client.PostAsJsonAsync("/Employee/UpsertEmployee", Employee(0, name))).StatusCode);
        // Updating an id that does not exist is refused with BadRequest. The name is changed so
        // that a name conflict cannot be the cause.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsJsonAsync("/Employee/UpsertEmployee", Employee(int.MaxValue, name + "x"))).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/Employee/GetEmployeebyId?id={int.MaxValue}")).StatusCode);
    }

    [Fact]
    public async Task Document_types_ship_with_the_schema()
    {
        var types = await SecurityApi.Json(await (await api.AdminClient()).GetAsync("/Employee/GetDocumentType?search=Pass"));

        // Exactly one document type matches "Pass"; Single throws otherwise.
        Assert.Equal("Passport", (string?)types["result"]!.Single()["sName"]);
    }

    [Fact]
    public async Task Uploaded_files_and_departments_come_back_in_the_employee_details()
    {
        var client = await api.AdminClient();
        var file = Guid.NewGuid().ToString("N") + ".pdf";
        var department = "Department" + Guid.NewGuid().ToString("N");
        var departmentId = (int)(await SecurityApi.Json(await client.PostAsJsonAsync("/Department/UpsertDepartment", new { Id = 0, Name = department })))["result"]![0]!["iId"]!;

        Assert.Equal(HttpStatusCode.OK, (await client.PostAsync("/Employee/UploadFiles?masterId=10", FileTests.Form("files", file))).StatusCode);
        // The relative path resolves against the test process's working directory, where the file
        // is expected under the master id folder.
        Assert.True(File.Exists(Path.Combine("EmployeeFiles", "10", file)));
        var created = await client.PostAsJsonAsync("/Employee/UpsertEmployeesDetails", new
        {
            iId = 0, sName = "Employee " + Guid.NewGuid().ToString("N"), dDob = "1991-02-03", iDepartmentRadio = 1, bSingleCheck = true,
            Attachments = new[] { new { AttachType = 1, RefNo = "P-1", FileName = file } }, DepartmentDetails = new[] { new { Id = departmentId } }
        });
        var id = (int)(await SecurityApi.Json(created))["result"]![0]!["iId"]!;

        // The details come back as named tables: table1 holds the attachments and table2 the
        // departments.
        var details = (await SecurityApi.Json(await client.GetAsync($"/Employee/GetEmployeesDetails?masterId=10&employeeId={id}")))["result"]!;
        Assert.Equal($"/EmployeeFiles/10/{file}", (string?)details["table1"]![0]!["sFilePath"]);
        // GetStringAsync resolves the relative sFilePath against the client's base address, which
        // shows that the stored file is also served over HTTP.
        Assert.Equal("content of " + file, await client.GetStringAsync((string?)details["table1"]![0]!["sFilePath"]));
        Assert.Equal(department, (string?)details["table2"]![0]!["sName"]);
    }

    [Fact]
    public async Task Employee_details_without_lists_are_saved_and_only_details_without_any_row_are_not_found()
    {
        var client = await api.AdminClient();
        // The exclusive upper bound keeps this id below int.MaxValue, which is the id used further
        // down for an employee with no rows at all.
        var onlyAttachments = Random.Shared.Next(1_000_000, int.MaxValue - 1).ToString();
        await FileTests.Sql(api, "INSERT INTO t_m_EmployeeAttachment (iEmployeeId, sFileName) VALUES (@name, 'only.pdf')", onlyAttachments);
        // A single attachment row with no employee row is enough for the details to be returned.
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync($"/Employee/GetEmployeesDetails?masterId=10&employeeId={onlyAttachments}")).StatusCode);

        // A details body with neither Attachments nor DepartmentDetails is still accepted and
        // saved.
        var created = await client.PostAsJsonAsync("/Employee/UpsertEmployeesDetails", new { iId = 0, sName = "Employee " + Guid.NewGuid().ToString("N") });
        Assert.Equal(HttpStatusCode.Created, created.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/Employee/GetEmployeesDetails?masterId=10&employeeId={int.MaxValue}")).StatusCode);
    }
}
