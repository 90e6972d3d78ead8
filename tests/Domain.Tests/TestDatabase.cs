using BlazorForNative;
using Domain;
using Domain.Services;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Domain.Tests;

/// <summary>
/// A temporary data folder with the services the program's start registers (009
/// MauiProgram.AddProgramServices), and its database migrated and seeded by the start's own steps
/// (MauiProgram.StartData).
/// </summary>
public sealed class TestDatabase : IDisposable
{
    public string Dir { get; } = Directory.CreateTempSubdirectory("domain-tests-").FullName;
    public string DataDir => Path.Combine(Dir, "Data");
    public string DbFile => Path.Combine(DataDir, "Melnelix.db");
    public string ZipDir => Path.Combine(Dir, "Backups");
    public IConfiguration Configuration { get; }
    public ServiceProvider Services { get; }
    public BackupService Backup { get; }

    public TestDatabase()
    {
        Directory.CreateDirectory(DataDir);
        Configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["ConnectionStrings:SQLiteConnection"] = "Data Source=" + DbFile,
            ["ConnectionStrings:SQLiteSource"] = DbFile,
            ["ConnectionStrings:SQLiteSourceOld"] = Path.Combine(Dir, "Old", "Melnelix.db"),
            ["ConnectionStrings:BackupDestination"] = DataDir,
            ["ConnectionStrings:BackupDestinationOld"] = Path.Combine(Dir, "Old"),
            ["ConnectionStrings:ChangesDB"] = Path.Combine(DataDir, "ChangesDB.txt"),
            ["ConnectionStrings:ChangesDBOld"] = Path.Combine(Dir, "Old", "ChangesDB.txt"),
            ["ConnectionStrings:ZippedFiles"] = ZipDir,
            ["ConnectionStrings:ZippedFilesOld"] = Path.Combine(Dir, "Old", "Backups"),
            ["UploadedFileStorage:Path"] = Path.Combine(DataDir, "Files"),
        }).Build();

        var services = new ServiceCollection();
        services.AddSingleton(Configuration);
        MauiProgram.AddProgramServices(services, Configuration);
        Services = services.BuildServiceProvider();
        Backup = new BackupService(Configuration);
    }

    /// <summary>
    /// The start's data steps: migrate when migrations are pending, seed, fix the manufacturers'
    /// tenant, back up.
    /// </summary>
    public TestDatabase Start()
    {
        Assert.True(MauiProgram.StartData(Services, Configuration));
        return this;
    }

    public T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    /// <summary>Rows in a table, read straight from the database file.</summary>
    public long Count(string table) => (long)Scalar($"SELECT COUNT(*) FROM \"{table}\"")!;

    /// <summary>The first value a query gives, read straight from the database file.</summary>
    public object? Scalar(string sql)
    {
        using var connection = new SqliteConnection("Data Source=" + DbFile);
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        return command.ExecuteScalar();
    }

    public void Dispose()
    {
        Services.Dispose();
        SqliteConnection.ClearAllPools();
        Directory.Delete(Dir, true);
    }
}
