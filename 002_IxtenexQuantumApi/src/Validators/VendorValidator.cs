/*
 * Declares FluentValidation rules for vendor and wish-list requests. VendorValidator applies
 * BankDetailsValidator to each element of Body and AttachmentsValidator to each element of
 * Attachments.
 */
using FluentValidation;
using Ixtenex.Quantum.Api.Models.APIRequest;


namespace Ixtenex.Quantum.Api.Validators;

public class VendorValidator : AbstractValidator<VendorRequest>
{
    public VendorValidator()
    {
        // Zero is allowed to mean insertion; only negative ids are rejected.
        RuleFor(request => request.Id).GreaterThanOrEqualTo(0).WithMessage("Please provide 0 (for Insertion) or valid Id (for Updation).");
        RuleFor(request => request.CompanyName).NotEmpty().WithMessage("CompanyName is required.");
        RuleFor(request => request.Country).GreaterThan(0).WithMessage("Country is required.");

        // Phone is optional: the When clause skips the rule for null or empty values; otherwise it
        // needs 10 to 20 characters with no ASCII letters, so "12345-67890" passes and "12345"
        // fails.
        RuleFor(request => request.Phone)
            .Matches(@"^[^a-zA-Z]{10,20}$").WithMessage("Phone Number must be between 10 and 20 characters and should not contain alphabets.")
            .When(request => !string.IsNullOrEmpty(request.Phone));
        RuleFor(request => request.Contact)
            .Matches(@"^[^a-zA-Z]{10,20}$").WithMessage("Contact must be between 10 and 20 characters and should not contain alphabets.")
            .When(request => !string.IsNullOrEmpty(request.Contact));
        // Cascade Stop means an empty email reports only the required message, not the format
        // message as well.
        RuleFor(request => request.Email)
            .Cascade(CascadeMode.Stop)
            .NotEmpty().WithMessage("Email address is required.")
            .Matches(@"^[^@\s]+@[^@\s]+\.(com|net|org|gov|in|co\.in)$").WithMessage("A valid email address is required.");

        // The rules run per element, so an empty Body collection produces no errors; NotEmpty
        // checks each element itself.
        RuleForEach(request => request.Body)
            .NotEmpty().WithMessage("Bank Details required.")
            .SetValidator(new BankDetailsValidator());

        RuleForEach(request => request.Attachments)
            .NotEmpty().WithMessage("Attachments required.")
            .SetValidator(new AttachmentsValidator());
    }
}

public class BankDetailsValidator : AbstractValidator<BankDetails>
{
    public BankDetailsValidator()
    {
        RuleFor(request => request.BankName).NotEmpty().WithMessage("BankName required.");
        RuleFor(request => request.AccountNo).NotEmpty().WithMessage("AccountNo required.");
    }
}

public class AttachmentsValidator : AbstractValidator<Attachment>
{
    public AttachmentsValidator()
    {
        RuleFor(request => request.SlNo).GreaterThan(0).WithMessage("SlNo is required.");
    }
}

public class WishListRequestValidator : AbstractValidator<WishListRequest>
{
    public WishListRequestValidator()
    {
        // Zero marks a new wish-list entry; negative values fail.
        RuleFor(x => x.TransId)
           .GreaterThanOrEqualTo(0)
           .WithMessage("TransId must be either 0 (for New) or valid Id (for Update).");

        RuleFor(x => x.Product)
            .GreaterThan(0)
            .WithMessage("Product must be greater than 0.");

        RuleFor(x => x.Quantity)
            .GreaterThan(0)
            .WithMessage("Quantity must be greater than 0.");
    }
}
