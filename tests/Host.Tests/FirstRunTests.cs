using Api.Client.Factories;
using Blazored.LocalStorage;
using BlazorForNative;
using BlazorSharedUI;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Host.Tests;

[Collection("program")]
public class FirstRunTests
{
    /// <summary>The UI opened at its start address, as the web view or the browser opens it (a reload is another render).</summary>
    static (BunitContext Ui, IRenderedComponent<Routes> Page, NavigationManager Nav) Open(IServiceProvider app, ILocalStorageService storage)
    {
        var ui = new BunitContext();
        var services = app.CreateScope().ServiceProvider;
        ui.JSInterop.Mode = JSRuntimeMode.Loose;
        ui.Services.AddScoped<IAppState>(s => new AppState(services.GetRequiredService<BaseClientFactory>(), storage,
            s.GetRequiredService<NavigationManager>(), services.GetRequiredService<IConfiguration>()));
        ui.Services.AddFallbackServiceProvider(services);
        return (ui, ui.Render<Routes>(), ui.Services.GetRequiredService<NavigationManager>());
    }

    [Fact]
    public async Task FirstRunAsksForAnOperatorThenShowsTheDashboardAndKeepsTheOperator()
    {
        using var program = new ProgramStart();
        using var app = program.Start();
        var storage = new MemoryLocalStorage();

        var (ui, page, nav) = Open(app.Services, storage);
        // The seeded organization has its name, region and protocol, so its setup counts as finished.
        page.WaitForAssertion(() => Assert.EndsWith("/settings/operator", nav.Uri), TimeSpan.FromSeconds(10));
        var client = app.Services.GetRequiredService<BaseClientFactory>().GetClient();
        var operatorId = await client.User_CreateUserAsync("Ann", "Operator", "");
        await page.InvokeAsync(() => ui.Services.GetRequiredService<IAppState>().SetOperatorId(operatorId));
        ui.Dispose();

        (ui, page, nav) = Open(app.Services, storage);
        page.WaitForAssertion(() => Assert.EndsWith("/dashboard", nav.Uri), TimeSpan.FromSeconds(10));
        Assert.Equal(operatorId, await ui.Services.GetRequiredService<IAppState>().GetOperatorId());
        ui.Dispose();
    }
}
