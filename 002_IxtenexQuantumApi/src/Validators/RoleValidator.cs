/*
 * Validates a role request with FluentValidation: Id must not be negative, Name is required, and
 * the Details list must be non-empty, with each entry checked by RoleBodyValidator.
 */
using FluentValidation;
using Ixtenex.Quantum.Api.Models.APIRequest;

namespace Ixtenex.Quantum.Api.Validators
{
    public class RoleValidator : AbstractValidator<RoleRequest>
    {
        public RoleValidator()
        {
            // Zero passes alongside positive Ids; only negative values fail.
            RuleFor(request => request.Id)
                .GreaterThanOrEqualTo(0).WithMessage("Please provide 0 (for Insertion) or valid Id (for Updation).");

            RuleFor(request => request.Name)
                .NotEmpty().WithMessage("Name is required.");

            // An empty or null list fails here. Each element is then validated on its own, so
            // errors carry the entry's index.
            RuleFor(request => request.Details)
                 .NotEmpty().WithMessage("Details is required.")
                .ForEach((Details) =>
                {
                    Details.SetValidator(new RoleBodyValidator());
                });
        }
    }

    public class RoleBodyValidator : AbstractValidator<RoleBody>
    {
        public RoleBodyValidator()
        {
            // ScreenId and ActionId must both be positive, so a zero in either field fails.
            RuleFor(request => request.ScreenId)
                .GreaterThan(0).WithMessage("ScreenId must be greater than zero.");

            RuleFor(request => request.ActionId)
                .GreaterThan(0).WithMessage("ActionId must be greater than zero.");
        }
    }
}
