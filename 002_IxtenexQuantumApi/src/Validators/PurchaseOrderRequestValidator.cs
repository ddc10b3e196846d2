/*
 * Validates a purchase order request: TransId must be positive, and Body must hold at least one
 * line, with every line checked by PurchaseOrderBodyValidator.
 */
using FluentValidation;
using Ixtenex.Quantum.Api.Models.APIRequest;

namespace Ixtenex.Quantum.Api.Validators
{
    public class PurchaseOrderRequestValidator : AbstractValidator<PurchaseOrderRequest>
    {
        public PurchaseOrderRequestValidator()
        {
            RuleFor(request => request.TransId).GreaterThan(0).WithMessage("Please provide valid TransId.");

            RuleFor(r => r.Body)
                .NotEmpty().WithMessage($"Body required.")
                .ForEach(Body => Body.SetValidator(new PurchaseOrderBodyValidator()));
        }
    }
}
