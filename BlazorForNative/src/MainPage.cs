using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Maui.Controls;

namespace BlazorForNative;

/// <summary>
/// Hosts the Blazor UI: the Routes component rendered into #app of wwwroot/index.html.
/// </summary>
public class MainPage : ContentPage
{
    public MainPage()
    {
        var blazorWebView = new BlazorWebView { HostPage = "wwwroot/index.html" };
        blazorWebView.RootComponents.Add(new RootComponent { Selector = "#app", ComponentType = typeof(Routes) });
        Content = blazorWebView;
    }
}
