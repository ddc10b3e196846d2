/*
 * Checks each invoice attachment row: SLNo must be positive, PINo may not be negative, and PIDate
 * must be set. PurchaseInvoiceRequestValidator applies it to every element of Attachments.
 */
using FluentValidation;
using Ixtenex.Quantum.Api.Models.APIRequest;

namespace Ixtenex.Quantum.Api.Validators
{
    public class InvoiceAttachmentValidator : AbstractValidator<InvoiceAttachment>
    {
        public InvoiceAttachmentValidator()
        {
            RuleFor(request => request.SLNo).GreaterThan(0).WithMessage("SlNo is required.");
            RuleFor(request => request.PINo).GreaterThanOrEqualTo(0).WithMessage("PINo is required.");
            RuleFor(request => request.PIDate).NotEmpty().WithMessage("PIDate is required.");
        }
    }
}
