/*
 * A city record with an Id and a Name that validation rejects when null or empty.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixtenex.Security.WebApi.Models;

public class City
{
    public int Id { get; set; }
    [Required(AllowEmptyStrings = false)]
    public required string Name { get; set; }
}
