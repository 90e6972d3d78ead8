using AutoMapper;
using Domain;
using Domain.Mappers;
using Domain.Seed;
using Domain.Services;
using Domain.Services.EmailService;
using Domain.Services.FileService;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Domain.Tests;

/// <summary>
/// A temporary data folder with the services registered as the program's start registers them
/// (009 MauiProgram.cs), and its database migrated and seeded the way the start does it.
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
        services.Configure<FileServiceOptions>(Configuration.GetSection("UploadedFileStorage"));
        services.AddTransient<IFileService, LocalFileStorageService>();
        services.AddDbContext<MelnelixBaseDbContext, SQLiteDbContext>(ServiceLifetime.Transient, ServiceLifetime.Scoped);
        services.AddTransient<PersonService>();
        services.AddTransient<CustomFieldService>();
        services.AddTransient<ProtocolService>();
        services.AddTransient<RenneRixService>();
        services.AddTransient<RespiratorService>();
        services.AddTransient<FitTestService>();
        services.AddTransient<OrganizationService>();
        services.AddTransient<ValidationCheckService>();
        services.AddTransient<ImportService>();
        services.AddTransient<UserService>();
        services.AddTransient<PdfService>();
        services.AddTransient<TenantService>();
        services.AddTransient<IntegrationService>();
        services.AddTransient<InviteLinkService>();
        services.AddTransient<RegionService>();
        services.Configure<EmailOptions>(Configuration.GetSection("Email"));
        services.AddTransient<IEmailService, DummyEmailService>();
        services.AddSingleton<Mapper>(new Mapper(MapperInitialization.Initialize()));
        Services = services.BuildServiceProvider();
        Backup = new BackupService(Configuration);
    }

    /// <summary>
    /// The start's database steps: migrate when migrations are pending, seed, fix the
    /// manufacturers' tenant.
    /// </summary>
    public TestDatabase Start()
    {
        using var scope = Services.CreateScope();
        var dbContext = scope.ServiceProvider.GetRequiredService<MelnelixBaseDbContext>();
        if (dbContext.Database.GetPendingMigrations().Any())
        {
            dbContext.Database.Migrate();
            Backup.CreateBackup(true);
        }
        SeedDatabase.Seed(dbContext, false).Wait();
        new RespiratorService(dbContext, scope.ServiceProvider.GetRequiredService<Mapper>()).UpdateManufacturersTenantId();
        return this;
    }

    public T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    /// <summary>Rows in a table, read straight from the database file.</summary>
    public long Count(string table)
    {
        using var connection = new SqliteConnection("Data Source=" + DbFile);
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = $"SELECT COUNT(*) FROM \"{table}\"";
        return (long)command.ExecuteScalar()!;
    }

    public void Dispose()
    {
        Services.Dispose();
        SqliteConnection.ClearAllPools();
        Directory.Delete(Dir, true);
    }
}
