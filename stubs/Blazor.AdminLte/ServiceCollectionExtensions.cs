// Stand-in for Blazor.AdminLte's AddAdminLte: registers the services its layout is injected with.
using Blazor.AdminLte.Models;
using Microsoft.Extensions.DependencyInjection;

namespace Blazor.AdminLte;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddAdminLte(this IServiceCollection services)
        => services.AddScoped<NavBarLeftInjectableMenu>()
                   .AddScoped<ILayoutManager, LayoutManager>();
}
