/*
 * Carries an uploaded file's numeric id, name and type.
 */
namespace Ixtenex.Security.WebApi.Models.ApiRequest;

public class FileUpload
{
    public int FileId { get; set; }
    public string? FileName { get; set; }
    public string? FileType { get; set; }
}
