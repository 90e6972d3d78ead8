// Stand-in for the program's Windows head (009 WinUI/App, which calls MauiProgram.CreateMauiApp, and
// the BlazorWebView of MainPage): both need Windows. This starts behind the same licence check, does
// what CreateMauiApp does after it (MauiProgram.AddProgramServices and StartData), and serves the
// Routes component with interactive server rendering to a browser on 127.0.0.1.
using System.Diagnostics;
using System.Reflection;
using BlazorForNative;

string Metadata(string key) => typeof(Program).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == key).Value!;

// The licence check: the EULAFormLib example calls EULAForm.OpenIfNeeded() under Mono and says it
// goes on only when the licence was accepted; otherwise the start ends here.
var eula = Process.Start(new ProcessStartInfo("mono", Metadata("EulaExample")) { RedirectStandardOutput = true })!;
var said = eula.StandardOutput.ReadToEnd();
eula.WaitForExit();
Console.Write(said);
if (eula.ExitCode != 0 || !said.Contains("goes on"))
    return 1;

// The Windows environment the settings name: the user's profile, roaming data and Documents folders.
var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
Environment.SetEnvironmentVariable("USERPROFILE", Environment.GetEnvironmentVariable("USERPROFILE") ?? home);
// Roaming data is made when absent (Linux answers "" for a missing ~/.config), as Windows always has it.
var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create);
Environment.SetEnvironmentVariable("APPDATA", Environment.GetEnvironmentVariable("APPDATA") ?? appData);
Directory.CreateDirectory(Path.Combine(home, "Documents"));

var builder = WebApplication.CreateBuilder(args);
using (var settings = typeof(MauiProgram).Assembly.GetManifestResourceStream("BlazorForNative.appsettings.json")!)
    builder.Configuration.AddJsonStream(settings);
// Settings given on the command line (--Section:Key=value) win over the embedded ones.
builder.Configuration.AddCommandLine(args);
var url = "http://127.0.0.1:" + (builder.Configuration["Host:Port"] ?? "5080");
builder.WebHost.UseUrls(url);
builder.WebHost.UseStaticWebAssets();
MauiProgram.AddProgramServices(builder.Services, builder.Configuration);
builder.Services.AddRazorComponents().AddInteractiveServerComponents();

var app = builder.Build();
if (!MauiProgram.StartData(app.Services, builder.Configuration))
{
    Console.Error.WriteLine("There was an error while migrating your data.");
    return 111;
}
app.UseStaticFiles(new StaticFileOptions { FileProvider = new Microsoft.Extensions.FileProviders.PhysicalFileProvider(Metadata("WebRoot")) });
app.UseRouting();
app.MapStaticAssets();
app.UseAntiforgery();
app.MapRazorComponents<Host.HostPage>().AddInteractiveServerRenderMode();
app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("Open " + url + " in a browser."));
app.Run();
return 0;

public partial class Program { }
