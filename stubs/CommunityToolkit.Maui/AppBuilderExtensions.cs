// Stand-in for the CommunityToolkit.Maui package (not served here): the one member the program calls.
// The toolkit's views and alerts are not used, so there is nothing for it to register.
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
}
