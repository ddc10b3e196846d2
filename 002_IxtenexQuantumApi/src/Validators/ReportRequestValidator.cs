/*
 * Validates a general report request with FluentValidation: both dates are required, FromDate must
 * not come after ToDate, and the paging fields must be zero or more.
 */
using FluentValidation;
using Ixtenex.Quantum.Api.Models.APIRequest;

namespace Ixtenex.Quantum.Api.Validators
{
    public class ReportRequestValidator : AbstractValidator<ReportRequest>
    {
        public ReportRequestValidator()
        {
            // NotEmpty rejects a null or default date before the range check runs against this
            // request's ToDate.
            RuleFor(request => request.FromDate)
                .NotEmpty().WithMessage("FromDate is required.")
                .LessThanOrEqualTo(request => request.ToDate).WithMessage("FromDate must be earlier than or equal to ToDate.");

            RuleFor(request => request.ToDate)
                .NotEmpty().WithMessage("ToDate is required.");
           
            // A value of 0 passes here; only a negative page number or size fails.
            RuleFor(request => request.PageNo)
                .GreaterThanOrEqualTo(0).WithMessage("PageNo must be greater than or equal to 0.");

            RuleFor(request => request.PageSize)
                .GreaterThanOrEqualTo(0).WithMessage("PageSize must be greater than or equal to 0.");
        }
    }
}
