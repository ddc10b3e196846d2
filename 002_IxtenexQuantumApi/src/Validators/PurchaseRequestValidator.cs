/*
 * Validates a purchase request for insert or update: TransId of 0 or above, a set Date, at least
 * one Body line checked by PurchaseRequestBodyValidator, and optional attachments.
 */
using FluentValidation;
using Ixtenex.Quantum.Api.Models.APIRequest;

namespace Ixtenex.Quantum.Api.Validators
{
    public class PurchaseRequestValidator : AbstractValidator<PurchaseRequest>
    {
        public PurchaseRequestValidator()
        {
            RuleFor(request => request.TransId).GreaterThanOrEqualTo(0).WithMessage("Please provide 0 (for Insertion) or valid Id (for Updation).");

            RuleFor(request => request.Date).NotEmpty().WithMessage(("Date is required."));

            RuleFor(r => r.Body)
                .NotEmpty().WithMessage($"Body required.")
                .ForEach(Body => Body.SetValidator(new PurchaseRequestBodyValidator()));

            // Unlike Body, a null Attachments list is skipped by When rather than rejected.
            RuleForEach(request => request.Attachments).SetValidator(new TransactionAttachmentValidator()).When(request => request.Attachments != null);
        }
    }
}
