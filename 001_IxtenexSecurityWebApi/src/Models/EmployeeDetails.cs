/*
 * Pairs one Employee with the sequence of its relations.
 */
namespace Ixtenex.Security.WebApi.Models;

public class EmployeeDetails
{
    public Employee? Employee { get; set; }

    public IEnumerable<EmployeeRelation>? EmployeeRelation { get; set; }
}
