/*
 * Requires a non-empty TagId on a tag list request. NotEmpty rejects null, default or blank
 * values, depending on the property's type.
 */
using FluentValidation;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Models.APIRequest;

namespace Ixtenex.Quantum.Api.Validators
{
    public class TagListValidator : AbstractValidator<TagListRequest>
    {
        public TagListValidator()
        {
            RuleFor(request => request.TagId)
                .NotEmpty().WithMessage("Tag Id is required.");
        }
    }
}
