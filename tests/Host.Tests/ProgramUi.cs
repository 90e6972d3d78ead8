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

    /// <summary>The UI opened (the program first shows the dashboard), then the page as the side menu goes there.</summary>
    public static (BunitContext Ui, IRenderedComponent<Routes> Page, NavigationManager Nav) OpenAt(IServiceProvider app, ILocalStorageService storage, string path)
    {
        var (ui, page, nav) = Open(app, storage);
        page.WaitForAssertion(() => Assert.EndsWith("/dashboard", nav.Uri), TimeSpan.FromSeconds(10));
        nav.NavigateTo(path);
        return (ui, page, nav);
    }

    /// <summary>Clicks the last button with this text or value: a modal's buttons come after the page's.</summary>
    public static void Press(IRenderedComponent<Routes> page, string text, int seconds = 10) => page.WaitForAssertion(() =>
        page.FindAll("button, input[type=button]").Last(b => b.TextContent.Trim() == text || b.GetAttribute("value") == text).Click(), TimeSpan.FromSeconds(seconds));
}
