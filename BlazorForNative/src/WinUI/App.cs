using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;

namespace BlazorForNative.WinUI;

/// <summary>
/// Provides application-specific behavior to supplement the default Application class.
/// </summary>
public partial class App : MauiWinUIApplication
{
    /// <summary>
    /// Initializes the singleton application object. This is the first line of authored code
    /// executed, and as such is the logical equivalent of main() or WinMain().
    /// </summary>
    public App()
    {
		// Loads the markup from App.xaml, which declares this class as a MauiWinUIApplication, so
		// it must run before the base class starts MAUI.
		this.InitializeComponent();
	}

	/// <summary>
	/// The WinUI host calls this to build the shared MAUI app, which keeps service setup in one
	/// place across platforms.
	/// </summary>
	protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
