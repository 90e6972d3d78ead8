using Api.Client.Factories;
using Blazored.LocalStorage;
using BlazorForNative;
using BlazorSharedUI;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Host.Tests;

static class ProgramUi
{
    /// <summary>The UI opened at its start address, as the web view or the browser opens it (a reload is another render).</summary>
    public static (BunitContext Ui, IRenderedComponent<Routes> Page, NavigationManager Nav) Open(IServiceProvider app, ILocalStorageService storage)
    {
        var ui = new BunitContext();
        var services = app.CreateScope().ServiceProvider;
        ui.JSInterop.Mode = JSRuntimeMode.Loose;
        ui.Services.AddSingleton(storage);
        ui.Services.AddScoped<IAppState>(s => new AppState(services.GetRequiredService<BaseClientFactory>(), storage,
            s.GetRequiredService<NavigationManager>(), services.GetRequiredService<IConfiguration>()));
        ui.Services.AddFallbackServiceProvider(services);
        return (ui, ui.Render<Routes>(), ui.Services.GetRequiredService<NavigationManager>());
    }
}
