using System.Reflection;
using Microsoft.Maui.Controls;

namespace BlazorForNative;

/// <summary>
/// The MAUI application: its one window shows MainPage, the BlazorWebView of the UI.
/// </summary>
public class App : Application
{
    protected override Window CreateWindow(Microsoft.Maui.IActivationState? activationState) => new Window(new MainPage());

    /// <summary>
    /// The program's version as logged at start, e.g. "1.0.0.0".
    /// </summary>
    public static string GetVersionString() => typeof(App).Assembly.GetName().Version?.ToString() ?? "";
}
