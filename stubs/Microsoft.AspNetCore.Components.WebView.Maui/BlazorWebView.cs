// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui, whose web view needs the Windows App SDK
// (or another MAUI platform head). It keeps what the program declares: the host page and the root
// components of its BlazorWebView, and the registration of the Razor component services. On these
// machines stubs/host serves those root components to a browser instead of a web view.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;

namespace Microsoft.AspNetCore.Components.WebView.Maui;

public class RootComponent
{
    public string? Selector { get; set; }

    public Type? ComponentType { get; set; }
}

public class BlazorWebView : View
{
    public string? HostPage { get; set; }

    public List<RootComponent> RootComponents { get; } = new();
}

public static class BlazorWebViewServiceCollectionExtensions
{
    public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services)
    {
        services.AddRazorComponents();
        return services;
    }
}
