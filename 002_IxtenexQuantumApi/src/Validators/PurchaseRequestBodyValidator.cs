/*
 * Validates one purchase request line: Product and Qty must be positive, and any attachments
 * present are each checked by TransactionAttachmentValidator.
 */
using FluentValidation;
using Ixtenex.Quantum.Api.Models.APIRequest;

namespace Ixtenex.Quantum.Api.Validators
{
    public class PurchaseRequestBodyValidator : AbstractValidator<PurchaseRequestBody>
    {
        public PurchaseRequestBodyValidator()
        {
            RuleFor(request => request.Product).GreaterThan(0).WithMessage("Product is required.");
            RuleFor(request => request.Qty).GreaterThan(0).WithMessage("Quantity is required.");
            // When skips a null list, so attachments on a line are optional.
            RuleForEach(request => request.BodyAttachments).SetValidator(new TransactionAttachmentValidator()).When(request => request.BodyAttachments != null);
        }
    }
}
