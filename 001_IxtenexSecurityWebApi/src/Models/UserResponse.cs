/*
 * User row with id, name and password, bound through Newtonsoft.Json to iId, sUserName and
 * sPassword.
 */
using Newtonsoft.Json;

namespace Ixtenex.Security.WebApi.Models;

public class UserResponse
{
    [JsonProperty("iId")]
    public int Id { get; set; }
    [JsonProperty("sUserName")]
    public string? UserName { get; set; }
    [JsonProperty("sPassword")]
    public string? Password { get; set; }
}
