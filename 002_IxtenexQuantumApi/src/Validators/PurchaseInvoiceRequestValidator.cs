/*
 * Validates a purchase invoice request: TransId must be positive, and Attachments must be non-null
 * with at least one item, each of which is then checked by InvoiceAttachmentValidator.
 */
using FluentValidation;
using Ixtenex.Quantum.Api.Models.APIRequest;

namespace Ixtenex.Quantum.Api.Validators
{
    public class PurchaseInvoiceRequestValidator : AbstractValidator<PurchaseInvoiceRequest>
    {
        public PurchaseInvoiceRequestValidator()
        {
            RuleFor(request => request.TransId).GreaterThan(0).WithMessage("Please provide valid TransId.");

            RuleFor(r => r.Attachments)
                .NotEmpty().WithMessage($"Attachments required.")
                .ForEach(Attachments => Attachments.SetValidator(new InvoiceAttachmentValidator()));
        }
    }
}
