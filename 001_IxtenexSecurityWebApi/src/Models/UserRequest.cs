/*
 * Input for creating or updating a user. Email is checked only for address format, and the
 * EmailAddress check treats a null value as valid.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixtenex.Security.WebApi.Models;
public class UserRequest
{
    public int Id { get; set; }
    public string? LoginName { get; set; }
    public string? UserName { get; set; }
    public string? Password { get; set; }
    public string? PhoneNumber { get; set; }
    [EmailAddress]
    public string? Email { get; set; }
    public int Role { get; set; }
    public bool IsWebUser { get; set; }
    public bool IsMobileUser { get; set; }
}
