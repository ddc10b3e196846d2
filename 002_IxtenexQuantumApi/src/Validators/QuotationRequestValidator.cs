/*
 * Validates a quotation request in nested layers: the header fields are checked here, each Body
 * line goes through QuotationBodyValidator, and that validator passes each of the line's
 * attachments to TransactionAttachmentValidator. Failures from every level are gathered into one
 * result.
 */
using FluentValidation;
using Ixtenex.Quantum.Api.Models.APIRequest;

namespace Ixtenex.Quantum.Api.Validators
{
    public class QuotationRequestValidator : AbstractValidator<QuotationRequest>
    {
        public QuotationRequestValidator()
        {
            // Zero passes, as does any positive Id; only negative values fail.
            RuleFor(request => request.TransId)
                .GreaterThanOrEqualTo(0).WithMessage("Please provide 0 (for Insertion) or valid Id (for Updation).");

            RuleFor(request => request.HeaderId)
                .GreaterThan(0).WithMessage("HeaderId is required.");

            RuleFor(request => request.RFQNo)
                .NotEmpty().WithMessage("RFQNo is required.");

            RuleFor(request => request.Date)
                .NotEmpty().WithMessage("Date is required.");

            // NotEmpty rejects a null or empty Body list. ForEach then applies the line rules to
            // every element, so a failure names the element's index.
            RuleFor(request => request.Body)
                .NotEmpty().WithMessage("Body required.")
                .ForEach((Body) =>
                {
                    Body.SetValidator(new QuotationBodyValidator());
                });

        }
    }

    public class QuotationBodyValidator : AbstractValidator<QuotationBody>
    {
        public QuotationBodyValidator()
        {
            RuleFor(request => request.Slno)
                .GreaterThan(0).WithMessage("SlNo is required.");

            RuleFor(request => request.Product)
                .GreaterThan(0).WithMessage("Product is required.");

            // The When guard skips this rule when Attachments is null, so attachments are
            // optional. An empty list simply has no elements to check.
            RuleForEach(request => request.Attachments).SetValidator(new TransactionAttachmentValidator())
             .When(request => request.Attachments != null);
        }
    }
    public class TransactionAttachmentValidator : AbstractValidator<Models.TransactionAttachment>
    {
        public TransactionAttachmentValidator()
        {
            // Both SlNo and Type must be positive, so a zero left unset fails.
            RuleFor(request => request.SlNo)
                .GreaterThan(0).WithMessage("SlNo is required.");

            RuleFor(request => request.Type)
                .GreaterThan(0).WithMessage("Type is required.");
        }



    }
}
