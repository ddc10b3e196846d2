/*
 * Rejects an uploaded file whose extension is not in the configured list. The extension keeps its
 * leading dot as Path.GetExtension returns it and is compared case-insensitively. A missing list
 * rejects every file.
 */
using FluentValidation;
using Microsoft.Extensions.Options;
using Ixtenex.Security.WebApi.Models;

namespace Ixtenex.Security.WebApi.Validators
{
    /// <summary>
    /// Accepts only files whose extension is listed in FileUploadSettings.AllowedFileExtensions.
    /// </summary>
    public class FileValidator : AbstractValidator<IFormFile>
    {
        public FileValidator(IOptions<FileUploadSettings> settings)
        {
            RuleFor(file => Path.GetExtension(file.FileName))
                .Must(extension => settings.Value.AllowedFileExtensions?.Contains(extension, StringComparer.OrdinalIgnoreCase) == true)
                .WithMessage(file => $"File type of {file.FileName} is not allowed.");
        }
    }
}
