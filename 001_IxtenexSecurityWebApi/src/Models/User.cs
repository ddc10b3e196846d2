using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace Ixtenex.Security.WebApi.Models;

/// <summary>
/// User id and name, bound through Newtonsoft.Json to the keys iId and sUserName.
/// </summary>
public class User
{
    [JsonProperty("iId")]
    public int Id { get; set; }
    [JsonProperty("sUserName")]
    public string? UserName { get; set; }
}
