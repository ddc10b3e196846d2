/*
 * Holds the same fields and Newtonsoft.Json key names as Employee, plus iDepartmentRadio and
 * bSingleCheck, so a payload for one can share its keys with the other. It also carries two child
 * lists, of department rows and attachment rows, so a single object holds an employee with its
 * departments and files.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixtenex.Security.WebApi.Models;

public class EmployeesDetails
{
    [JsonProperty("iId")]
    public int Id { get; set; }
    [JsonProperty("sName")]
    public string? Name { get; set; }
    [JsonProperty("dDob")]
    [DataType(DataType.Date)]
    public DateTime Dob { get; set; }
    [JsonProperty("sAddress")]
    public string? Address { get; set; }
    [JsonProperty("iCityId")]
    public int CityId { get; set; }
    [JsonProperty("iCountryId")]
    public int CountryId { get; set; }
    [JsonProperty("iPinCode")]
    public int PinCode { get; set; }
    [JsonProperty("dDateofJoining")]
    [DataType(DataType.Date)]
    public DateTime DateofJoining { get; set; }
    [JsonProperty("iDepartmentId")]
    public int DepartmentId { get; set; }
    [JsonProperty("nPreviousSalary")]
    public decimal PreviousSalary { get; set; }
    [JsonProperty("nCurrentSalary")]
    public decimal CurrentSalary { get; set; }
    [JsonProperty("iDepartmentRadio")]
    public int DepartmentRadio { get; set; }
    [JsonProperty("bSingleCheck")]
    public bool SingleCheck { get; set; }
    /// <summary>
    /// These two lists have no JsonProperty, so Newtonsoft.Json reads and writes them under their
    /// C# property names, unlike the prefixed keys above.
    /// </summary>
    public List<EmployeeDepartmentTableType>? DepartmentDetails { get; set; }
    public List<EmployeeAttachmentTableType>? Attachments { get; set; }
}
