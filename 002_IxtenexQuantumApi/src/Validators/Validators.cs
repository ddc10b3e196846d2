/*
 * FluentValidation rule sets for several API request models, one validator class per model, each
 * building its rules in its constructor. The framework runs the rules when a request is validated
 * and collects the messages of the rules that fail. Most rules only check one property. The user
 * rules depend on the Id and the vendor e-mail rules on Type. The attachment validator takes
 * IApiSettings and passes it to a nested validator that is applied to every attachment in the
 * request.
 */
using System;
using FluentValidation;
using Ixtenex.Quantum.Api.Enums;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Extensions;
using Ixtenex.Service.Common.Models;
using Ixtenex.Service.Common.Extension;

namespace Ixtenex.Quantum.Api.Validators
{
    public class VendorEmailCheckValidator : AbstractValidator<VendorEmailCheckRequest>
    {
        public VendorEmailCheckValidator()
        {
            RuleFor(request => request.Type)
                .GreaterThan(0)
                .WithMessage("Type is required.");
            RuleFor(request => request.Email)
                .Cascade(CascadeMode.Stop)
                .NotEmpty()
                .WithMessage("Email is required.")
                .Matches(@"^[^@\s]+@[^@\s]+\.(com|net|org|gov|in|co\.in)$")
                .WithMessage("A valid email address is required.")
                .When(request => request.Type == 1);
        }
    }

    public class VendorStatementReportValidator : AbstractValidator<VendorStatementReport>
    {
        public VendorStatementReportValidator()
        {
            // Only ToDate is required here. No FromDate rule exists, unlike
            // UnpostedReportValidator.
            RuleFor(request => request.ToDate)
                .NotEmpty()
                .WithMessage("ToDate is required.");

            // Zero is accepted for PageNo and for PageSize, and only negative values are rejected.
            RuleFor(request => request.PageNo)
                .GreaterThanOrEqualTo(0)
                .WithMessage("PageNo must be greater than or equal to 0.");

            RuleFor(request => request.PageSize)
                .GreaterThanOrEqualTo(0)
                .WithMessage("PageSize must be greater than or equal to 0.");
        }
    }

    public class UnpostedReportValidator : AbstractValidator<UnpostedReport>
    {
        public UnpostedReportValidator()
        {
            // FromDate is compared with ToDate from the same request. Equal dates pass, and a
            // FromDate later than ToDate fails.
            RuleFor(request => request.FromDate)
                .NotEmpty()
                .WithMessage("FromDate is required.")
                .LessThanOrEqualTo(request => request.ToDate)
                .WithMessage("FromDate must be earlier than or equal to ToDate.");

            RuleFor(request => request.ToDate)
                .NotEmpty()
                .WithMessage("ToDate is required.");

            RuleFor(request => request.PageNo)
                .GreaterThanOrEqualTo(0)
                .WithMessage("PageNo must be greater than or equal to 0.");

            RuleFor(request => request.PageSize)
                .GreaterThanOrEqualTo(0)
                .WithMessage("PageSize must be greater than or equal to 0.");

            // Enum.IsDefined accepts only values that are named members of DocType. Any other
            // number stored in the property fails.
            RuleFor(request => request.DocType)
                .Must(value => Enum.IsDefined(typeof(DocType), value))
                .WithMessage("Please provide a valid DocType.");
        }
    }

    public class UserValidator : AbstractValidator<UserRequest>
    {
        public UserValidator()
        {
            // Id 0 marks an insert, and it is the only case that makes Password required below. A
            // positive Id is an update, so Password may be left empty.
            RuleFor(x => x.Id)
                .GreaterThanOrEqualTo(0)
                .WithMessage("Please provide 0 (for Insertion) or valid Id (for Updation).");

            RuleFor(request => request.LoginName)
                .NotEmpty()
                .WithMessage("LoginName is required.");

            RuleFor(request => request.Password)
                .NotEmpty()
                .WithMessage("Password is required.")
                .When(request => request.Id == 0);

            // The pattern needs 10 to 20 characters with no ASCII letters, so digits, spaces, "+"
            // and "-" are allowed. For example, "+91 98765 43210" is 15 characters and passes. A
            // null or empty Phone skips the check entirely.
            RuleFor(request => request.Phone)
                .Matches(@"^[^a-zA-Z]{10,20}$")
                .WithMessage("Phone Number must be between 10 and 20 characters and should not contain alphabets.")
                .When(request => !string.IsNullOrEmpty(request.Phone));

            RuleFor(request => request.Mobile)
                .Matches(@"^[^a-zA-Z]{10,20}$")
                .WithMessage("Mobile Number must be between 10 and 20 characters and should not contain alphabets.")
                .When(request => !string.IsNullOrEmpty(request.Mobile));

            RuleFor(request => request.Role)
                .GreaterThan(0)
                .WithMessage("Role must be greater than 0.");

            RuleFor(request => request.UserType)
                .GreaterThan(0)
                .WithMessage("UserType must be greater than 0.");

            // Unlike the vendor check, a user's Email is always required, whatever the other
            // fields hold.
            RuleFor(request => request.Email)
                .Cascade(CascadeMode.Stop)
                .NotEmpty()
                .WithMessage("Email address is required.")
                .Matches(@"^[^@\s]+@[^@\s]+\.(com|net|org|gov|in|co\.in)$")
                .WithMessage("A valid email address is required.");
        }
    }

    public class TransactionAttachmentRequestValidator : AbstractValidator<TransactionAttachmentRequest>
    {
        public TransactionAttachmentRequestValidator(IApiSettings apiSettings)
        {
            RuleFor(request => request.TransId)
               .GreaterThan(0)
               .WithMessage("Please provide valid TransId.");

            RuleFor(request => request.DocType)
               .IsInEnum()
               .WithMessage("Please provide valid DocType required.");

            // NotEmpty rejects a null or empty collection before any attachment is checked.
            RuleFor(request => request.AttachmentsRequest)
               .NotEmpty()
               .WithMessage("Attachments required.")
               .ForEach(AttachmentsRequest =>
               {
                   // A nested validator is created with the same apiSettings and run against every
                   // element of the list.
                   AttachmentsRequest.SetValidator(new MultiTransactionAttachmentValidator(apiSettings));
               });
        }
    }
}
