/*
 * One row carrying a single department Id for a department list.
 */
namespace Ixtenex.Security.WebApi.Models;

public class EmployeeDepartmentTableType
{
    public int Id { get; set; }
}
