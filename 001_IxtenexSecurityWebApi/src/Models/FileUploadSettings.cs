/*
 * Lists the file extensions accepted for uploads; null when not configured.
 */
namespace Ixtenex.Security.WebApi.Models;

public class FileUploadSettings
{
    public string[]? AllowedFileExtensions { get; set; }
}
