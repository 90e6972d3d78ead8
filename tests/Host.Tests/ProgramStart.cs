using System.Diagnostics;
using System.Reflection;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;

namespace Host.Tests;

/// <summary>
/// The program started as the README starts it, on a home folder of its own: the licence dialog is
/// accepted through its Accept button (Mono, Xvfb), then stubs/host runs, here in ASP.NET Core's test host.
/// </summary>
public sealed class ProgramStart : IDisposable
{
    public readonly string Home = Path.Combine(Path.GetTempPath(), "program-" + Guid.NewGuid().ToString("N"));

    public ProgramStart()
    {
        Directory.CreateDirectory(Home);
        UseHome();
        var driver = typeof(ProgramStart).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "EulaDriver").Value;
        using var accept = Process.Start(new ProcessStartInfo("xvfb-run", $"-a mono \"{driver}\" Accept") { RedirectStandardOutput = true })!;
        var said = accept.StandardOutput.ReadToEnd();
        accept.WaitForExit();
        Assert.True(accept.ExitCode == 0, said);
    }

    /// <summary>The user whose home this is, as Windows names their folders; the start finds their roaming data folder.</summary>
    void UseHome()
    {
        Environment.SetEnvironmentVariable("HOME", Home);
        Environment.SetEnvironmentVariable("USERPROFILE", Home);
        Environment.SetEnvironmentVariable("APPDATA", null);
    }

    public WebApplicationFactory<Program> Start()
    {
        UseHome();
        var app = new WebApplicationFactory<Program>();
        _ = app.Services;
        return app;
    }

    public string DataFolder => Path.Combine(Home, "Documents", "Melnelix");

    public long Count(string table)
    {
        using var db = new SqliteConnection($"Data Source={Path.Combine(DataFolder, "Data", "Melnelix.db")};Pooling=false");
        db.Open();
        using var command = db.CreateCommand();
        command.CommandText = $"SELECT COUNT(*) FROM \"{table}\"";
        return (long)command.ExecuteScalar()!;
    }

    public void Dispose()
    {
        Serilog.Log.CloseAndFlush();
        Directory.Delete(Home, true);
    }
}

[CollectionDefinition("program")]
public class ProgramCollection : ICollectionFixture<ProgramStart> { }
