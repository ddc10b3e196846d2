/*
 * A relative of an employee, bound through Newtonsoft.Json to the keys iId, iEmployeeId, sName,
 * sRelation and dDob, with Dob annotated as a date.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixtenex.Security.WebApi.Models;

public class EmployeeRelation
{
    [JsonProperty("iId")]
    public int Id { get; set; }
    [JsonProperty("iEmployeeId")]
    public int EmployeeId { get; set; }
    [JsonProperty("sName")]
    public string? Name { get; set; }
    [JsonProperty("sRelation")]
    public string? Relation { get; set; }
    [JsonProperty("dDob")]
    [DataType(DataType.Date)]
    public DateTime Dob { get; set; }
}
