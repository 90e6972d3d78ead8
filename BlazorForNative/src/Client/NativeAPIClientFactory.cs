/*
 * Builds API clients that call the domain services directly. Each GetClient call resolves every
 * domain service from the injected provider and passes them, with the keyed mapper and the logger,
 * into a new NativeAPIClient. A static counter shared by all factories records how many clients
 * have been requested.
 */
using Api.Client;
using Api.Client.Factories;
using AutoMapper;
using Domain.Services;
using Domain.Services.FileService;
using Microsoft.Extensions.DependencyInjection;
using Serilog;

namespace BlazorForNative.Client
{
    /// <summary>
    /// Constructs Generic API Clients on a service provider
    /// </summary>
    public class NativeAPIClientFactory : BaseClientFactory
    {
        private readonly IServiceProvider services;

        /// <summary>
        /// Resolved under the "Autogen" key; the same instance goes to every client this factory
        /// builds.
        /// </summary>
        private readonly Mapper mapper;

        private readonly ILogger logger;

        /// <summary>
        /// Static, so it is shared by every factory instance, and nothing shown here resets it.
        /// </summary>
        public static int ClientCount = 0;

        /// <summary>
        /// Indicates that <see cref="IServiceProvider"/> is required and where to get it
        /// </summary>
        /// <param name="services">Builder for the client - Usually defined in the  within the host application</param>
        public NativeAPIClientFactory(IServiceProvider services, [FromKeyedServices("Autogen")] Mapper mapper, ILogger logger)
        {
            this.services = services;
            this.mapper = mapper;
            this.logger = logger;
        }

        public override IClient GetClient()
        {
            // Raised before construction, so the count includes calls whose client constructor
            // throws.
            ClientCount++;

            // GetService returns null for an unregistered type, so a missing registration reaches
            // the client as null instead of failing here.
            return new NativeAPIClient(
                services.GetService<PersonService>(),
                services.GetService<CustomFieldService>(),
                services.GetService<ProtocolService>(),
                services.GetService<RenneRixService>(),
                services.GetService<RespiratorService>(),
                services.GetService<FitTestService>(),
                services.GetService<OrganizationService>(),
                services.GetService<ValidationCheckService>(),
                services.GetService<ImportService>(),
                services.GetService<UserService>(),
                services.GetService<PdfService>(),
                services.GetService<TenantService>(),
                services.GetService<IntegrationService>(),
                services.GetService<InviteLinkService>(),
                services.GetService<RegionService>(),
                services.GetService<IFileService>(),
                mapper,
                logger
                );
        }
    }
}
