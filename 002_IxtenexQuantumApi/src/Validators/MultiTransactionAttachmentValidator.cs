/*
 * Checks one attachment in a multi-transaction upload against injected API settings. A
 * transaction-detail id is demanded only for type 2, and the file must be present with an
 * extension from the configured list, matched without regard to case.
 */
using System.IO;
using System.Linq;
using FluentValidation;
using Microsoft.AspNetCore.Http;
using Ixtenex.Service.Common.Extension;
using Ixtenex.Service.Common.Models;

namespace Ixtenex.Quantum.Api.Validators
{
    public class MultiTransactionAttachmentValidator : AbstractValidator<MultiTransactionAttachment>
    {
        private readonly IApiSettings _apiSettings;

        public MultiTransactionAttachmentValidator(IApiSettings apiSettings)
        {
            _apiSettings = apiSettings;


            // The When condition gates this whole rule, so other types may leave TransDtId at 0.
            RuleFor(request => request.TransDtId)
                .GreaterThan(0)
                .WithMessage("TransDtId is required for body attachment.")
                .When(request => request.Type == 2);

            RuleFor(request => request.SlNo)
               .NotEmpty().WithMessage("SlNo is required.");

            RuleFor(request => request.FileContent)
                .Cascade(CascadeMode.Stop)
                .NotEmpty()
                .WithMessage("File is required.")
                .Must(HasAllowedExtension)
                .WithMessage($"Invalid file type. Only {string.Join(", ", _apiSettings.AllowedFileExtensions)} files are allowed.");
        }



        private bool HasAllowedExtension(IFormFile file)
        {
            if (string.IsNullOrWhiteSpace(file.FileName))
                return false;

            // GetExtension keeps the dot, so report.PDF gives .pdf; configured entries need the
            // leading dot to match.
            var extension = Path.GetExtension(file.FileName).ToLowerInvariant();

            return _apiSettings.AllowedFileExtensions
                .Any(ext => ext.ToLowerInvariant() == extension);
        }
    }
}
