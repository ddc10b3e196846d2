/*
 * Accepts a cart request only when TransId is zero or positive and Product and Qty are both
 * strictly positive; each failed rule reports its own message.
 */
using FluentValidation;
using Ixtenex.Quantum.Api.Models.APIRequest;

namespace Ixtenex.Quantum.Api.Validators;

public class CartRequestValidator : AbstractValidator<CartRequest>
{
    public CartRequestValidator()
    {
        // A TransId of 0 passes, so new and updated lines share these rules.
        RuleFor(x => x.TransId)
           .GreaterThanOrEqualTo(0)
           .WithMessage("TransId must be either 0 (for New) or valid Id (for Update).");

        RuleFor(x => x.Product)
            .GreaterThan(0)
            .WithMessage("Product must be greater than 0.");

        RuleFor(x => x.Qty)
            .GreaterThan(0)
            .WithMessage("Qty must be greater than 0.");
    }
}
