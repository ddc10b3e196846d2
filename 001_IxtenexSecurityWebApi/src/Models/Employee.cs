/*
 * An employee record whose Newtonsoft.Json attributes bind each property to a prefixed key such as
 * iId, sName or dDob. Those names apply only when Newtonsoft.Json does the serializing;
 * System.Text.Json ignores JsonProperty and uses the C# property names. Dob and DateofJoining are
 * DateTime values annotated as dates.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixtenex.Security.WebApi.Models;

public class Employee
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
}
