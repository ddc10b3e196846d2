/*
 * Defines the FluentValidation rules for an address request. Program registers it as
 * IValidator<AddressRequest>, so auto-validation runs it against bound requests.
 */
using FluentValidation;
using Ixtenex.Quantum.Api.Models.APIRequest;

namespace Ixtenex.Quantum.Api.Validators
{
    public class AddressRequestValidator : AbstractValidator<AddressRequest>
    {
        public AddressRequestValidator()
        {
            // Id may be 0, whereas the lookup fields below must be greater than 0, so a 0 there
            // counts as nothing selected.
            RuleFor(x => x.Id)
                .GreaterThanOrEqualTo(0)
                .WithMessage("Id must be greater than or equal to 0.");

            RuleFor(x => x.Customer)
                .GreaterThan(0)
                .WithMessage("Customer is required.");

            RuleFor(x => x.ContactName)
                .NotEmpty()
                .WithMessage("Contact Name is required.");

            RuleFor(x => x.AddressLine1)
                .NotEmpty()
                .WithMessage("Address Line 1 is required.");

            RuleFor(x => x.Country)
                .GreaterThan(0)
                .WithMessage("Country is required.");

            RuleFor(x => x.State)
                .GreaterThan(0)
                .WithMessage("State is required.");

            RuleFor(x => x.City)
                .GreaterThan(0)
                .WithMessage("City is required.");

            RuleFor(x => x.PinCode)
                .NotEmpty()
                .WithMessage("Pincode is required");

            // Phone is optional, because the When clause skips the check for null or empty values.
            // Otherwise it needs 10 to 20 characters with no ASCII letters: "+91 98765-43210" (15
            // characters) passes, but "12345abcde" fails.
            RuleFor(x => x.Phone)
                .Matches(@"^[^a-zA-Z]{10,20}$")
                .WithMessage("Phone Number must be between 10 and 20 characters and should not contain alphabets.")
                .When(request => !string.IsNullOrEmpty(request.Phone));            

            RuleFor(x => x.Email)
                .Cascade(CascadeMode.Stop)
                .NotEmpty().WithMessage("Email address is required.")
                .Matches(@"^[^@\s]+@[^@\s]+\.(com|net|org|gov|in|co\.in)$")
                .WithMessage("A valid email address is required.");

            RuleFor(x => x.BE)
                .GreaterThanOrEqualTo(0)
                .WithMessage("BE must be greater than or equal to 0.");
        }
    }
}
