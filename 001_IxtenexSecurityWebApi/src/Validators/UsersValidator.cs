/*
 * Defines two FluentValidation rule sets for UserRequest, plus a middleware that applies a
 * validator for a type T to incoming request bodies. UsersValidator demands a password of at least
 * 5 characters and a phone number of exactly 10. UserValidator accepts any non-empty password and
 * 10 to 15 phone characters; both use the same email pattern. The middleware buffers and reads the
 * body, deserializes it as T with Newtonsoft.Json, and either answers 400 with the list of
 * failures or passes the request on.
 */
using FluentValidation;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Ixtenex.Security.WebApi.Models;
using System.Threading.Tasks;

namespace Ixtenex.Security.WebApi.Validators
{
    public class UsersValidator : AbstractValidator<UserRequest>
    {
        public UsersValidator()
        {
            RuleFor(request => request.LoginName).NotEmpty().WithMessage("Login Name is required");
            RuleFor(request => request.UserName).NotEmpty().WithMessage("User Name is required");
            RuleFor(request => request.Password).NotEmpty().WithMessage("Password is required").MinimumLength(5).WithMessage("Password should be minimum 5 characters.");
            RuleFor(request => request.PhoneNumber).NotNull().WithMessage("Phone Number is required.").NotEmpty().MinimumLength(10).WithMessage("PhoneNumber should be 10 digits.")
                .MaximumLength(10).WithMessage("PhoneNumber should be 10 digits.");
            RuleFor(request => request.Email).NotEmpty().WithMessage("Email address is required")
                .Matches(@"^[^@\s]+@[^@\s]+\.(com|net|org|gov|in|co\.in)$").WithMessage("A Valid Email id is required");
        }
    }

    public class UserValidator : AbstractValidator<UserRequest>
    {
        public UserValidator()
        {
            RuleFor(request => request.LoginName).NotEmpty().WithMessage("Login Name is required");
            RuleFor(request => request.UserName).NotEmpty().WithMessage("User Name is required");
            RuleFor(request => request.Password).NotEmpty().WithMessage("Password is required");
            // Length is counted in characters rather than digits, so spaces or dashes count toward
            // the 10 to 15 limit.
            RuleFor(request => request.PhoneNumber).NotNull().WithMessage("Phone Number is required.").NotEmpty().MinimumLength(10).WithMessage("PhoneNumber must not be less than 10 characters.")
            .MaximumLength(15).WithMessage("PhoneNumber must not exceed 15 characters.");
            RuleFor(request => request.Email).NotEmpty().WithMessage("Email address is required")
                .Matches(@"^[^@\s]+@[^@\s]+\.(com|net|org|gov|in|co\.in)$").WithMessage("A Valid Email id is required");
        }
    }


    public class ValidationMiddleware<T> where T : class
    {
        private readonly RequestDelegate _next;
        private readonly IValidator<T> _validator;

        public ValidationMiddleware(RequestDelegate next, IValidator<T> validator)
        {
            _next = next ?? throw new ArgumentNullException(nameof(next));
            _validator = validator ?? throw new ArgumentNullException(nameof(validator));
        }

        public async Task Invoke(HttpContext context)
        {
            // Other methods, such as DELETE, skip validation and go straight to the next
            // middleware.
            if (context.Request.Method == "POST" || context.Request.Method == "PUT" || context.Request.Method == "GET")
            {
                // Buffering makes the request body seekable, so that rewinding lets later handlers
                // read it again.
                context.Request.EnableBuffering();
                var reader = new StreamReader(context.Request.Body);
                var body = await reader.ReadToEndAsync();
                context.Request.Body.Position = 0;

                // Validate the request using FluentValidation; a request without a body, such as
                // an ordinary GET, has nothing to validate, and a body that is not JSON of T fails.
                FluentValidation.Results.ValidationResult validationResult;
                try
                {
                    var requestObject = JsonConvert.DeserializeObject<T>(body);
                    validationResult = requestObject == null ? new FluentValidation.Results.ValidationResult() : _validator.Validate(requestObject);
                }
                catch (JsonException ex)
                {
                    // Malformed JSON raises a JsonReaderException, which derives from
                    // JsonException, and becomes a single failure with an empty property name.
                    validationResult = new FluentValidation.Results.ValidationResult(new[] { new FluentValidation.Results.ValidationFailure(string.Empty, ex.Message) });
                }

                if (!validationResult.IsValid)
                {
                    context.Response.StatusCode = StatusCodes.Status400BadRequest;
                    context.Response.ContentType = "application/json";
                    // The response body is the serialized list of ValidationFailure objects, and
                    // returning here means the next middleware is never called.
                    await context.Response.WriteAsync(JsonConvert.SerializeObject(validationResult.Errors));
                    return;
                }
            }

            // Call the next middleware in the pipeline
            await _next(context);
        }
    }
}
