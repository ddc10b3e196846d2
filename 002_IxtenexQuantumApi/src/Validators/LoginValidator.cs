/*
 * Checks a login request: the name and password must have content, and EntityId and ChannelId must
 * be positive.
 */
using FluentValidation;
using Ixtenex.Quantum.Api.Models.APIRequest;

namespace Ixtenex.Quantum.Api.Validators
{

    public class LoginValidator : AbstractValidator<LoginRequest>
    {
        public LoginValidator()
        {
            // NotEmpty on a string rejects null, the empty string and whitespace-only text.
            RuleFor(request => request.LoginName)
                .NotEmpty()
                .WithMessage("Login Name is required.");

            RuleFor(request => request.Password)
                .NotEmpty()
                .WithMessage("Password is required.");

            // Zero and negative ids fail for both EntityId and ChannelId; 1 is the smallest
            // accepted value.
            RuleFor(request => request.EntityId)
                .GreaterThan(0)
                .WithMessage("EntityId must be greater than 0.");

            RuleFor(request => request.ChannelId)
                .GreaterThan(0)
                .WithMessage("ChannelId must be greater than 0.");


        }
    }
}
