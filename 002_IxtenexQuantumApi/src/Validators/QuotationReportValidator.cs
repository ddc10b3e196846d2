/*
 * Validates a quotation report request with FluentValidation: both dates must be present with
 * FromDate no later than ToDate, and paging values may not be negative.
 */
using FluentValidation;
using Ixtenex.Quantum.Api.Models.APIRequest;

namespace Ixtenex.Quantum.Api.Validators
{
    public class QuotationReportValidator : AbstractValidator<QuotationReport>
    {
        public QuotationReportValidator()
        {
            // The bound is read from the same request, so FromDate 10 and ToDate 8 fails while
            // equal dates pass.
            RuleFor(request => request.FromDate)
                .NotEmpty().WithMessage("FromDate is required.")
                .LessThanOrEqualTo(request => request.ToDate).WithMessage("FromDate must be earlier than or equal to ToDate.");

            RuleFor(request => request.ToDate)
                .NotEmpty().WithMessage("ToDate is required.");

            // Zero passes for both PageNo and PageSize; only negatives are rejected.
            RuleFor(request => request.PageNo)
                .GreaterThanOrEqualTo(0).WithMessage("PageNo must be greater than or equal to 0.");

            RuleFor(request => request.PageSize)
                .GreaterThanOrEqualTo(0).WithMessage("PageSize must be greater than or equal to 0.");
            
        }
    }
}
