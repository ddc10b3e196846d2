/*
 * Configures and starts the web API host. It sets up Serilog from configuration, binds option
 * sections for database, authentication, cache and upload settings, and adds Newtonsoft JSON
 * controllers, FluentValidation auto-validation and JWT bearer authentication. It also registers a
 * scoped service and repository pair for each data area. Order matters in the pipeline: the
 * correlation id middleware comes first, the employee file folder is set up before authentication,
 * and authentication precedes authorization before the controllers are mapped.
 */
using FluentValidation;
using FluentValidation.AspNetCore;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.IdentityModel.Tokens;
using Serilog;
using Ixtenex.Service.Common.Extension;
using Ixtenex.Security.WebApi.Authentication;
using Ixtenex.Security.WebApi.CommonService;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Repositories;
using Ixtenex.Security.WebApi.Services;
using Ixtenex.Security.WebApi.Validators;

var builder = WebApplication.CreateBuilder(args);
var configuration = builder.Configuration;
// Read once at startup, apart from the options registration, because the JWT event handler below
// closes over TokenExpiryHeader.
var authenticationSettings = configuration.GetSection(nameof(AuthenticationSettings)).Get<AuthenticationSettings>()!;

builder.Host.UseSerilog((context, logger) => logger.ReadFrom.Configuration(context.Configuration).Enrich.FromLogContext());

// DatabaseConfiguration binds to the ConnectionStrings section, so its DBConnection property takes
// the connection string of that name.
builder.Services.Configure<DatabaseConfiguration>(configuration.GetSection("ConnectionStrings"));
builder.Services.Configure<AuthenticationSettings>(configuration.GetSection(nameof(AuthenticationSettings)));
builder.Services.Configure<CacheSettings>(configuration.GetSection(nameof(CacheSettings)));
builder.Services.Configure<FileUploadSettings>(configuration.GetSection(nameof(FileUploadSettings)));

builder.Services.AddControllers().AddNewtonsoftJson();
builder.Services.AddHttpContextAccessor();
builder.Services.AddMemoryCache();
builder.Services.AddFluentValidationAutoValidation();
// Every validator in the assembly that holds FileValidator is registered, and auto-validation runs
// them on bound action arguments before the action runs.
builder.Services.AddValidatorsFromAssemblyContaining<FileValidator>();
builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(options =>
{
    // The validation parameters come from the same shared token service that signs the tokens, so
    // issuing and checking share one configuration.
    options.TokenValidationParameters = Ixtenex.Service.Common.Authentication.TokenService.ValidationParameters(configuration);
    options.Events = new JwtBearerEvents
    {
        OnAuthenticationFailed = context =>
        {
            // Only an expired token adds the configured header with the value true, so a client
            // can tell expiry apart from other failures and refresh; authentication still fails.
            if (context.Exception is SecurityTokenExpiredException)
                context.Response.Headers.Append(authenticationSettings.TokenExpiryHeader, "true");
            return Task.CompletedTask;
        }
    };
});
builder.Services.AddAuthorization();

builder.Services.AddScoped<IDbTransactionService, DbTransactionService>();
builder.Services.AddScoped<IDefaultEntityService, DefaultEntityService>();
builder.Services.AddScoped<ICommonEntityService, CommonEntityService>();
builder.Services.AddScoped<IAuthenticationContext, AuthenticationContext>();
// The paginator and request cache are singletons so the memory cache entries they front outlive a
// request; a singleton may not take scoped services.
builder.Services.AddSingleton<ICachePaginator, CachePaginator>();
builder.Services.AddSingleton<IRequestCache, RequestCache>();
builder.Services.AddScoped<ITokenService, TokenService>();
builder.Services.AddScoped<IDefaultDbService, DefaultDbService>();
builder.Services.AddScoped<IDefaultDbRepository, DefaultDbRepository>();
builder.Services.AddScoped<ICityService, CityService>();
builder.Services.AddScoped<ICityRepository, CityRepository>();
builder.Services.AddScoped<ICountryService, CountryService>();
builder.Services.AddScoped<ICountryRepository, CountryRepository>();
builder.Services.AddScoped<ICustomerService, CustomerService>();
builder.Services.AddScoped<ICustomerRepository, CustomerRepository>();
builder.Services.AddScoped<IDepartmentService, DepartmentService>();
builder.Services.AddScoped<IDepartmentRepository, DepartmentRepository>();
builder.Services.AddScoped<IEmployeeService, EmployeeService>();
builder.Services.AddScoped<IEmployeeRepository, EmployeeRepository>();
builder.Services.AddScoped<IFileService, FileService>();
builder.Services.AddScoped<IFileRepository, FileRepository>();
builder.Services.AddScoped<IMasterFieldService, MasterFieldService>();
builder.Services.AddScoped<IMasterFieldRepository, MasterFieldRepository>();
builder.Services.AddScoped<IProfileService, ProfileService>();
builder.Services.AddScoped<IProfileRepository, ProfileRepository>();
builder.Services.AddScoped<IRoleService, RoleService>();
builder.Services.AddScoped<IRoleRepository, RoleRepository>();
builder.Services.AddScoped<IUserService, UserService>();
builder.Services.AddScoped<IUserRepository, UserRepository>();
builder.Services.AddScoped<IUsersService, UsersService>();
builder.Services.AddScoped<IUsersRepository, UsersRepository>();

var app = builder.Build();

// Registered first, so it wraps every later stage of the pipeline.
app.UseMiddleware<CorrelationIdMiddleware>();
// The employee files that UploadFiles saves, at the paths that GetEmployeesDetails hands out.
app.UseFolder(configuration, "EmployeeApiFilePath", "GetEmployeeApiFilePath");
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();

app.Run();

public partial class Program { }
