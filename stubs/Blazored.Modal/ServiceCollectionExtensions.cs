// Stand-in for Blazored.Modal's AddBlazoredModal: registers the modal service CascadingBlazoredModal hands on.
using Blazored.Modal.Services;
using Microsoft.Extensions.DependencyInjection;

namespace Blazored.Modal;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddBlazoredModal(this IServiceCollection services)
        => services.AddScoped<IModalService, ModalService>();
}
