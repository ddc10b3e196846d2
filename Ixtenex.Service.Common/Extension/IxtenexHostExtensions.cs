using System.Reflection;
using System.Runtime.CompilerServices;
using Ixtenex.Service.Common.Authentication;
using Ixtenex.Service.Common.CommonHandler;
using Ixtenex.Service.Common.CommonService;
using Ixtenex.Service.Common.Models;
using Ixtenex.Service.Common.Services;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Serialization;
using Serilog;

namespace Ixtenex.Service.Common.Extension
{
    /// <summary>
    /// The base addresses of other services by service name, from the section ServiceEndpoints.
    /// </summary>
    public class ServiceEndpoints : Dictionary<string, string>
    {
    }

    public static class IxtenexHostExtensions
    {
        /// <summary>
        /// A web host of the calling assembly's controllers (Newtonsoft JSON with names as declared,
        /// DataTable columns as the procedure names them; invalid models reach the action, which
        /// answers through HandleModelValidation), JWT bearer authentication with TokenService's
        /// key, and the library's services. The folders of the settings DocumentSettings:UserFilePath
        /// and DocumentPath are served at the paths GetUserFilePath and GetDocumentPath hand out.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IHostBuilder UseIxtenexApi(this IHostBuilder builder)
        {
            string applicationName = Assembly.GetCallingAssembly().GetName().Name!;
            return builder
                .ConfigureWebHostDefaults(web => web
                    .Configure((context, app) => app
                        .UseFolder(context.Configuration, "DocumentSettings:UserFilePath", "DocumentSettings:GetUserFilePath")
                        .UseFolder(context.Configuration, "DocumentSettings:DocumentPath", "DocumentSettings:GetDocumentPath")
                        .UseRouting()
                        .UseAuthentication()
                        .UseAuthorization()
                        .UseEndpoints(endpoints => endpoints.MapControllers()))
                    // Configure names this library as the application; the controllers are the caller's.
                    .UseSetting(WebHostDefaults.ApplicationKey, applicationName))
                .ConfigureServices((context, services) =>
                {
                    // Required fields are the validators' to say, not the nullability of a property.
                    services.AddControllers(options => options.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true)
                        .AddNewtonsoftJson(options => options.SerializerSettings.ContractResolver = new DefaultContractResolver())
                        .ConfigureApiBehaviorOptions(options => options.SuppressModelStateInvalidFilter = true);
                    services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer();
                    services.AddOptions<JwtBearerOptions>(JwtBearerDefaults.AuthenticationScheme)
                        .Configure<IConfiguration>((options, configuration) => options.TokenValidationParameters = TokenService.ValidationParameters(configuration));
                    services.AddAuthorization();
                    services.AddHttpContextAccessor();
                    services.AddMemoryCache();
                    services.AddHttpClient();
                    services.AddScoped<AuthenticationContext>();
                    services.AddScoped<IAuthenticationContext>(provider => provider.GetRequiredService<AuthenticationContext>());
                    services.AddScoped<ICommonEntityService, CommonEntityService>();
                    services.AddScoped<IDefaultEntityService, DefaultEntityService>();
                    services.AddScoped<IDefaultDbService, DefaultDbService>();
                    services.AddScoped<ISqlParameterHelper, SqlParameterHelper>();
                    services.AddSingleton<IRepositoryResponseHandler, RepositoryResponseHandler>();
                    services.AddSingleton<IFileService, FileService>();
                    services.AddSingleton<ITokenService, TokenService>();
                    services.AddSingleton<IRequestCache, RequestCache>();
                    services.AddSingleton<IApiSettings>(provider =>
                        provider.GetRequiredService<IConfiguration>().GetSection("ApiSettings").Get<ApiSettings>() ?? new ApiSettings());
                });
        }

        /// <summary>
        /// Serves the folder of the setting folderKey (made when missing) at the request path of the
        /// setting pathKey.
        /// </summary>
        public static IApplicationBuilder UseFolder(this IApplicationBuilder app, IConfiguration configuration, string folderKey, string pathKey) =>
            app.UseStaticFiles(new StaticFileOptions
            {
                FileProvider = new PhysicalFileProvider(Directory.CreateDirectory(configuration[folderKey]!).FullName),
                RequestPath = configuration[pathKey]!.TrimEnd('/')
            });

        /// <summary>
        /// Serilog, configured by the section Serilog (console output when there is none).
        /// </summary>
        public static IHostBuilder UseIxtenexLogging(this IHostBuilder builder)
        {
            return builder.UseSerilog((context, logger) =>
            {
                if (context.Configuration.GetSection("Serilog").Exists())
                    logger.ReadFrom.Configuration(context.Configuration);
                else
                    logger.WriteTo.Console();
            });
        }

        /// <summary>
        /// Reads the section ServiceEndpoints, where AddApiClient finds each service's base address.
        /// </summary>
        public static IHostBuilder UseIxtenexServiceEndpoints(this IHostBuilder builder)
        {
            return builder.ConfigureServices((context, services) =>
                services.Configure<ServiceEndpoints>(context.Configuration.GetSection("ServiceEndpoints")));
        }

        /// <summary>
        /// A typed HttpClient whose base address is ServiceEndpoints[serviceName].
        /// </summary>
        public static IServiceCollection AddApiClient<TInterface, TImplementation>(this IServiceCollection services, string serviceName)
            where TInterface : class where TImplementation : class, TInterface
        {
            services.AddHttpClient<TInterface, TImplementation>((provider, client) =>
            {
                if (!provider.GetRequiredService<IOptions<ServiceEndpoints>>().Value.TryGetValue(serviceName, out var address))
                    throw new InvalidOperationException($"ServiceEndpoints:{serviceName} is not set.");
                client.BaseAddress = new Uri(address);
            });
            return services;
        }
    }
}
