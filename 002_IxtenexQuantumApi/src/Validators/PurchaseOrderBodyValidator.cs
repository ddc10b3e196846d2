/*
 * Validates one purchase order line: BodyId, Slno and Product must each be strictly positive, so 0
 * or a negative value fails; PurchaseOrderRequestValidator runs it for each Body element.
 */
using FluentValidation;
using Ixtenex.Quantum.Api.Models.APIRequest;

namespace Ixtenex.Quantum.Api.Validators
{
    public class PurchaseOrderBodyValidator : AbstractValidator<POBody>
    {
        public PurchaseOrderBodyValidator()
        {
            RuleFor(request => request.BodyId).GreaterThan(0).WithMessage("BodyId is required.");
            RuleFor(request => request.Slno).GreaterThan(0).WithMessage("SlNo is required.");
            RuleFor(request => request.Product).GreaterThan(0).WithMessage("Product is required.");
        }
    }
}
