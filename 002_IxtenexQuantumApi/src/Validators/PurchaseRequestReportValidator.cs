/*
 * Validates a purchase request report query: both dates must be set with FromDate not after
 * ToDate, and the paging values may not be negative.
 */
using FluentValidation;
using Ixtenex.Quantum.Api.Models.APIRequest;

namespace Ixtenex.Quantum.Api.Validators
{
    public class PurchaseRequestReportValidator : AbstractValidator<PurchaseRequestReport>
    {
        public PurchaseRequestReportValidator()
        {
            // Equal dates pass, so a single-day range with FromDate equal to ToDate is accepted.
            RuleFor(request => request.FromDate)
                .NotEmpty().WithMessage("FromDate is required.")
                .LessThanOrEqualTo(request => request.ToDate).WithMessage("FromDate must be earlier than or equal to ToDate.");

            RuleFor(request => request.ToDate)
                .NotEmpty().WithMessage("ToDate is required.");

            // Zero passes for both PageNo and PageSize.
            RuleFor(request => request.PageNo)
                .GreaterThanOrEqualTo(0).WithMessage("PageNo must be greater than or equal to 0.");

            RuleFor(request => request.PageSize)
                .GreaterThanOrEqualTo(0).WithMessage("PageSize must be greater than or equal to 0.");
        }
    }
}
