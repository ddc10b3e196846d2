/*
 * Checks that a dashboard request carries both dates and that FromDate does not fall after ToDate.
 */
using FluentValidation;
using Ixtenex.Quantum.Api.Models.APIRequest;

namespace Ixtenex.Quantum.Api.Validators
{
    public class DashBoardRequestValidator : AbstractValidator<DashBoardRequest>
    {
        public DashBoardRequestValidator()
        {
            // Equal dates pass, so a range that starts and ends on the same day is valid.
            RuleFor(request => request.FromDate)
               .NotEmpty().WithMessage("FromDate is required.")
                .LessThanOrEqualTo(request => request.ToDate)
                .WithMessage("FromDate must be earlier than or equal to ToDate.");

            RuleFor(request => request.ToDate)
                .NotEmpty().WithMessage("ToDate is required.");


        }
    }
}
