/*
 * Builds and runs the generic host for the API. The three Ixtenex extension calls set up the
 * builder, and the ConfigureServices callback then fills the dependency-injection container. It
 * registers options, mapping profiles, two named API clients, scoped service and repository pairs,
 * and transient request validators. FluentValidation auto-validation connects those validators to
 * request handling. Nothing is resolved in this method, and the registrations only take effect
 * when the host is built.
 */
using FluentValidation;
using FluentValidation.AspNetCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Ixtenex.Quantum.Api;
using Ixtenex.Quantum.Api.Clients;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Profile;
using Ixtenex.Quantum.Api.Repositories;
using Ixtenex.Quantum.Api.Services;
using Ixtenex.Quantum.Api.Validators;
using Ixtenex.Service.Common.Extension;

internal class Program
{
    private static void Main(string[] args)
    {
        var builder = Host.CreateDefaultBuilder(args)
            .UseIxtenexApi()
            .UseIxtenexLogging()
            .UseIxtenexServiceEndpoints();

        // The lambda is not invoked here. It runs when Build is called and receives the host
        // configuration through hostContext.
        builder.ConfigureServices((hostContext, services) =>
        {
            var configuration = hostContext.Configuration;

            services.AddHttpContextAccessor();
            // Auto-validation makes MVC run the matching IValidator<T> registered below during
            // model binding, so a failed rule adds errors to ModelState and actions need not call
            // validators themselves. The client-side adapters add validation metadata for MVC
            // views.
            services.AddFluentValidationAutoValidation()
                .AddFluentValidationClientsideAdapters();

            // Binds the DocumentSettings section so consumers can take IOptions<DocumentSettings>;
            // if the section is absent, the properties keep their defaults.
            services.Configure<DocumentSettings>(configuration.GetSection("DocumentSettings"));
            // Configuring Automapper  Dependency Usage 
            services.AddAutoMapper(typeof(FileUploadProfile));
            services.AddAutoMapper(typeof(MultiFileUploadProfile));

            // Each client is keyed by a ServiceNames string, so changing that string changes the
            // service name the client is registered under.
            services.AddApiClient<IClientKeyEnroller, ClientKeyEnroller>(ServiceNames.ClientKeyEnrollerService);
            services.AddApiClient<IMailNotificationClient, MailNotificationClient>(ServiceNames.MailNotificationService);
            // Scoped lifetime gives one instance per DI scope, which in ASP.NET Core means one per
            // HTTP request. A service and any repository it receives therefore share that
            // request's lifetime, and none of these may be injected into a singleton.
            services.AddScoped<IUserService, UserService>();
            services.AddScoped<IUserRepository, UserRepository>();
            services.AddScoped<IRoleService, RoleService>();
            services.AddScoped<IRoleRepository, RoleRepository>();
            services.AddScoped<ITagService, TagService>();
            services.AddScoped<ITagRepository, TagRepository>();
            services.AddScoped<IDocumentService, DocumentService>();
            services.AddScoped<IDocumentRepository, DocumentRepository>();
            services.AddScoped<ITransactionService, TransactionService>();
            services.AddScoped<ITransactionRepository, TransactionRepository>();
            services.AddScoped<IGsgTransactionService, GsgTransactionService>();
            services.AddScoped<IGsgTransactionRepository, GsgTransactionRepository>();
            services.AddScoped<IDashBoardService, DashBoardService>();
            services.AddScoped<IDashBoardRepository, DashBoardRepository>();
            services.AddScoped<IBackgroundApiCaller, BackgroundApiCaller>();
            services.AddScoped<IEmailService, EmailService>();
            services.AddScoped<IVendorService, VendorService>();
            services.AddScoped<IVendorRepository, VendorRepository>();
            services.AddScoped<IReportService, ReportService>();
            services.AddScoped<IReportRepository, ReportRepository>();

            // Transient lifetime builds a new validator each time one is resolved. Each binding
            // pairs a request type with the validator that auto-validation runs for it.
            services.AddTransient<IValidator<UserRequest>, UserValidator>();
            services.AddTransient<IValidator<LoginRequest>, LoginValidator>();
            services.AddTransient<IValidator<RoleRequest>, RoleValidator>();
            services.AddTransient<IValidator<TagListRequest>, TagListValidator>();
            services.AddTransient<IValidator<DashBoardRequest>, DashBoardRequestValidator>();
            services.AddTransient<IValidator<VendorRequest>, VendorValidator>();
            services.AddTransient<IValidator<VendorEmailCheckRequest>, VendorEmailCheckValidator>();
            services.AddTransient<IValidator<QuotationRequest>, QuotationRequestValidator>();
            services.AddTransient<IValidator<PurchaseRequest>, PurchaseRequestValidator>();
            services.AddTransient<IValidator<PurchaseInvoiceRequest>, PurchaseInvoiceRequestValidator>();
            services.AddTransient<IValidator<TransactionAttachmentRequest>, TransactionAttachmentRequestValidator>();
            services.AddTransient<IValidator<PurchaseOrderRequest>, PurchaseOrderRequestValidator>();
            services.AddTransient<IValidator<QuotationReport>, QuotationReportValidator>();
            services.AddTransient<IValidator<PurchaseOrderReport>, PurchaseOrderReportValidator>();
            services.AddTransient<IValidator<RFQReport>, RFQReportValidator>();
            services.AddTransient<IValidator<VendorStatementReport>, VendorStatementReportValidator>();
            services.AddTransient<IValidator<PurchaseRequestReport>, PurchaseRequestReportValidator>();
            services.AddTransient<IValidator<LogReport>, LogReportValidator>();
            services.AddTransient<IValidator<UnpostedReport>, UnpostedReportValidator>();
            services.AddTransient<IValidator<CartRequest>, CartRequestValidator>();
            services.AddTransient<IValidator<WishListRequest>, WishListRequestValidator>();
            services.AddTransient<IValidator<OrderRequest>, OrderRequestValidator>();
            services.AddTransient<IValidator<AddressRequest>, AddressRequestValidator>();
        });
        // Build runs the ConfigureServices callback and fixes the container, so every registration
        // must come before it; Run then blocks until the host shuts down.
        builder.Build().Run();
    }
}
