/*
 * One attachment row: an attachment type code, reference number and file name.
 */
namespace Ixtenex.Security.WebApi.Models;

public class EmployeeAttachmentTableType
{
    public int AttachType { get; set; }
    public string? RefNo { get; set; }
    public string? FileName { get; set; }
}
