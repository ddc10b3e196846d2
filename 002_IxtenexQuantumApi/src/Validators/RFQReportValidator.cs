/*
 * Validates an RFQ report request with FluentValidation: FromDate and ToDate are required,
 * FromDate may not be after ToDate, and PageNo and PageSize must not be negative.
 */
using FluentValidation;
using Ixtenex.Quantum.Api.Models.APIRequest;

namespace Ixtenex.Quantum.Api.Validators
{
    public class RFQReportValidator : AbstractValidator<RFQReport>
    {
        public RFQReportValidator()
        {
            // The comparison reads ToDate from the same request, so equal dates pass.
            RuleFor(request => request.FromDate)
                .NotEmpty().WithMessage("FromDate is required.")
                .LessThanOrEqualTo(request => request.ToDate).WithMessage("FromDate must be earlier than or equal to ToDate.");

            RuleFor(request => request.ToDate)
                .NotEmpty().WithMessage("ToDate is required.");

            // Zero is accepted for both paging fields; only negatives fail.
            RuleFor(request => request.PageNo)
                .GreaterThanOrEqualTo(0).WithMessage("PageNo must be greater than or equal to 0.");

            RuleFor(request => request.PageSize)
                .GreaterThanOrEqualTo(0).WithMessage("PageSize must be greater than or equal to 0.");
        }
    }
}
