/*
 * Validates an order request and each of its line items. OrderRequestValidator checks the header
 * fields and date order, passes every line to OrderRequestBodyValidator through RuleForEach, and
 * rejects bodies that repeat a product. Line rules demand a positive product and quantity, allow a
 * rate of zero, and check the optional unit, charge and discount fields only when they are
 * present.
 */
using System;
using System.Linq;
using FluentValidation;
using Ixtenex.Quantum.Api.Models.APIRequest;

namespace Ixtenex.Quantum.Api.Validators
{
    public class OrderRequestValidator : AbstractValidator<OrderRequest>
    {
        public OrderRequestValidator()
        {
            // Zero marks a new order and any positive value an existing one; negatives fail.
            RuleFor(x => x.TransId)
                   .GreaterThanOrEqualTo(0)
                   .WithMessage("TransId must be either 0 (for New) or valid Id (for Update).");


            RuleFor(x => x.Date)
                .NotEmpty().WithMessage("Date is required.");


            RuleFor(x => x.Country)
                .GreaterThan(0).WithMessage("Country must be greater than 0.");

            // Checked only when a delivery date is given; a delivery date on the same day as Date
            // passes.
            RuleFor(x => x.DeliveryDate)
                .GreaterThanOrEqualTo(x => x.Date)
                .When(x => x.DeliveryDate.HasValue)
                .WithMessage("DeliveryDate cannot be earlier than Order Date.");

            RuleFor(x => x.Body)
                .NotEmpty().WithMessage("Order must contain at least one line item.");

            // Each line is validated on its own, and its errors are reported against that line's
            // position in Body.
            RuleForEach(x => x.Body)
                .SetValidator(new OrderRequestBodyValidator());

            // Duplicate check by Product id: three lines for products 5, 5 and 7 give two distinct
            // ids against a count of three, so it fails. A missing or empty body passes this rule
            // and fails only the NotEmpty rule above.
            RuleFor(x => x.Body)
                .Must(body => body == null || body.Select(b => b.Product).Distinct().Count() == body.Count)
                .WithMessage("Each Product in the order body must be unique.");
        }

    }

    public class OrderRequestBodyValidator : AbstractValidator<OrderRequestBody>
    {
        public OrderRequestBodyValidator()
        {


            RuleFor(x => x.Product)
                .GreaterThan(0)
                .WithMessage("Product must be greater than 0.");

            // The comparison rule skips a null value, so NotNull is what rejects a missing
            // quantity; 0 or -2 then fail the GreaterThan check.
            RuleFor(x => x.Qty)
                .NotNull().WithMessage("Quantity is required.")
                .GreaterThan(0).WithMessage("Quantity must be greater than 0.");

            // Unlike quantity, a rate of 0 passes; only a missing or negative rate fails.
            RuleFor(x => x.Rate)
                .NotNull().WithMessage("Rate is required.")
                .GreaterThanOrEqualTo(0).WithMessage("Rate must be >= 0.");

            // A unit of 0 fails when given, while leaving it null skips the rule.
            RuleFor(x => x.Unit)
                .GreaterThan(0)
                .When(x => x.Unit.HasValue)
                .WithMessage("Unit must be greater than 0 when provided.");

            // These optional amounts carry no custom message, so failures use the library's
            // default text; 0 passes and -1 fails.
            RuleFor(x => x.Vat)
                .GreaterThanOrEqualTo(0)
                .When(x => x.Vat.HasValue);

            RuleFor(x => x.Addcharges)
                .GreaterThanOrEqualTo(0)
                .When(x => x.Addcharges.HasValue);

            RuleFor(x => x.Discount)
                .GreaterThanOrEqualTo(0)
                .When(x => x.Discount.HasValue);

            RuleFor(x => x.DiscountAmt)
                .GreaterThanOrEqualTo(0)
                .When(x => x.DiscountAmt.HasValue);
        }
    }
}
