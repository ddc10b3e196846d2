/*
 * Checks a paged log-report request: both dates must be set, FromDate may not follow ToDate, and
 * paging values may not be negative.
 */
using FluentValidation;
using Ixtenex.Quantum.Api.Models.APIRequest;

namespace Ixtenex.Quantum.Api.Validators
{
    public class LogReportValidator : AbstractValidator<LogReport>
    {
        public LogReportValidator()
        {
            // FromDate equal to ToDate passes; FromDate one day after ToDate fails.
            RuleFor(request => request.FromDate)
               .NotEmpty().WithMessage("FromDate is required.")
                .LessThanOrEqualTo(request => request.ToDate)
                .WithMessage("FromDate must be earlier than or equal to ToDate.");

            RuleFor(request => request.ToDate)
                .NotEmpty().WithMessage("ToDate is required.");

            // Zero passes for both PageNo and PageSize; only negative values such as -1 are
            // rejected.
            RuleFor(request => request.PageNo)
                .GreaterThanOrEqualTo(0).WithMessage("PageNo must be greater than or equal to 0.");

            RuleFor(request => request.PageSize)
                .GreaterThanOrEqualTo(0).WithMessage("PageSize must be greater than or equal to 0.");
        }
    }
}
