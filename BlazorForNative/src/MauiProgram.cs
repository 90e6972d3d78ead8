/*
 * Starts the desktop Blazor app. It stops a second running copy, opens the licence form when
 * needed, loads settings from an embedded JSON resource, registers logging and services, and runs
 * the data start-up steps before returning the built app. StartData needs a provider built from
 * the services that AddProgramServices registered, so the two must run in that order.
 * NativeSerialHandler connects one SerialPort to the app's ISerialHandler contract. SystemInfo
 * uses WMI queries to write details about the operating system, hardware, drivers, memory, disks,
 * USB and battery to the Serilog logger.
 */
using System.Diagnostics;
using System.Net.Sockets;
using System.Reflection;
using System.Net.Http.Headers;
using System.IO.Ports;
using RenneRix;
using Api.Client.Factories;
using Blazor.AdminLte;
using Blazored.LocalStorage;
using Blazored.Modal;
using BlazorSharedUI;
using Domain;
using Domain.Services;
using Domain.Services.EmailService;
using Domain.Services.FileService;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Hosting;
using System.Management;
using Domain.Mappers;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using System.Windows.Forms;
using CommunityToolkit.Maui;
using Domain.Seed;
using EULAFormLib;

namespace BlazorForNative;

/// <summary>
/// Static entry class for the start-up stages; CreateMauiApp calls the other two, services first
/// and data second.
/// </summary>
public static class MauiProgram
{
    /// <summary>
    /// The order matters. The instance check and licence form come before any builder work, the
    /// configuration must be merged before AddProgramServices reads it, and StartData needs the
    /// built app's provider, so it can only follow Build.
    /// </summary>
    public static MauiApp CreateMauiApp()
    {
        // Counts every running process with this executable's name, which includes the current
        // one, so a count above one means another copy is already running.
        if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length>1)
        {
            MessageBox.Show("Another instance of this software is already open.", "AccuFIT PC Software Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Kill ends this process at once, so nothing below runs for the second copy; the first
            // instance is left running.
            Process.GetCurrentProcess().Kill();
        }
        
        EULAForm.OpenIfNeeded();
        
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>().UseMauiCommunityToolkit()
            .ConfigureFonts(fonts =>
            {
                // Registers the bundled font file under the alias OpenSansRegular.
                fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
            });

        using Stream? appSettingsStream = Assembly.GetExecutingAssembly()?.GetManifestResourceStream("BlazorForNative.appsettings.json");
        // The settings are compiled into the assembly as a manifest resource; a null stream means
        // that resource is absent, and start-up stops with an exception.
        if (appSettingsStream == null)
        {
            throw new Exception("Failed to read app settings resource");
        }
        
        // The using declaration keeps the stream open until the method ends, so it is still
        // readable when Build parses the JSON here.
        IConfigurationRoot configurationRoot = new ConfigurationBuilder()
            .AddJsonStream(appSettingsStream)
            .Build();
        
        // Merging the embedded settings into builder.Configuration lets AddProgramServices and
        // StartData read keys such as UploadedFileStorage and ConnectionStrings.
        builder.Configuration.AddConfiguration(configurationRoot);
        
        AddProgramServices(builder.Services, builder.Configuration);
        builder.Services.AddMauiBlazorWebView();
        string filesPath = FileSystem.Current.AppDataDirectory;

        var app = builder.Build();
        // A false result stops the start: the app shows an error and exits with code 111 instead
        // of returning an app.
        if (!StartData(app.Services, builder.Configuration))
        {
            MessageBox.Show("There was an error while migrating your data. DO NOT uninstall or re-install the app. Make a copy of your existing database. Contact Melnelix for support.", "AccuFIT PC Software Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            Environment.Exit(111);
        }

        return app;
    }   

    /// <summary>
    /// What CreateMauiApp sets up once the licence is accepted and before the app is built: the
    /// folders, logging and services. stubs/host, which stands in for the Windows head, calls it too.
    /// </summary>
    public static void AddProgramServices(IServiceCollection services, IConfiguration configuration)
    {
        // All folders sit under one fixed folder in the user's Documents. CreateDirectory does
        // nothing for a folder that already exists, so these calls can run on every start.
        string basepath = Path.Combine(Environment.GetFolderPath( Environment.SpecialFolder.MyDocuments), "Melnelix");
        string backup = Path.Combine(basepath, "Backups");
        string data = Path.Combine(basepath, "Data");
        string log = Path.Combine(basepath, "Logs");
        
        Directory.CreateDirectory(basepath); 
        Directory.CreateDirectory(backup);
        Directory.CreateDirectory(data);
        Directory.CreateDirectory(log);
        
        // SelfLog sends Serilog's own internal failures, such as a sink that cannot open its file,
        // to the console so they are not lost silently.
        Serilog.Debugging.SelfLog.Enable(Console.Out);

        // Sets the global logger. The Debug sink takes Debug level and above. The file sink in the
        // Logs folder rolls daily, so log-.txt becomes one file per day with the date inserted
        // before the extension; 31 files are kept and each is capped at 1073741824 bytes, which is
        // 1 GiB.
        Log.Logger = new LoggerConfiguration()
            .MinimumLevel.Debug()
            .Enrich.FromLogContext()
            .WriteTo.Debug(
                outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}")
            .WriteTo.File(log + "\\log-.txt",
                LogEventLevel.Verbose, rollingInterval: RollingInterval.Day, retainedFileCountLimit: 31,
                outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                fileSizeLimitBytes: 1073741824L)
            .CreateLogger();

        // The same global logger instance is registered, so classes that inject Serilog.ILogger
        // write to the sinks configured above.
        services.AddSingleton<Serilog.ILogger>(Log.Logger);        
        services.AddLogging(logging =>
        {
            // Lets WebView log categories through at Trace, the most detailed level.
            logging.AddFilter("Microsoft.AspNetCore.Components.WebView", LogLevel.Trace);
        });

        // Any consumer that asks for BaseClientFactory gets the native implementation, a new
        // instance for each resolve.
        services.AddTransient<BaseClientFactory, BlazorForNative.Client.NativeAPIClientFactory>();
        services.AddBlazoredLocalStorage();
        services.AddBlazoredModal();
        // ValidationSettingsModal is injected with an HttpClient.
        services.AddScoped(_ => new HttpClient());
        services.AddAdminLte();
        services.AddLocalization(options => options.ResourcesPath = "Resources");
        services.Configure<FileServiceOptions>(configuration.GetSection("UploadedFileStorage"));
        services.AddTransient<IFileService, LocalFileStorageService>();
        // The context is transient, so each resolve gets its own instance, but its options are
        // scoped; that is why StartData resolves it from a created scope.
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
        // The app state and the anonymous authentication provider are scoped, giving one instance
        // per scope rather than one per resolve.
        services.AddScoped<IAppState, AppState>();
        services.AddScoped<Microsoft.AspNetCore.Components.Authorization.AuthenticationStateProvider, AnonymousAuthenticationStateProvider>();
        
        services.Configure<EmailOptions>(configuration.GetSection("Email"));
        // The email options are bound, but the sender registered for IEmailService is the dummy
        // implementation.
        services.AddTransient<IEmailService, DummyEmailService>();
        
        // This setting is required: without it AddProgramServices throws and CreateMauiApp never
        // builds the app.
        string? uploadedFilePath = configuration["UploadedFileStorage:Path"];
        if (uploadedFilePath == null)
        {
            throw new Exception("UploadedFileStorage section is missing from configuration.");
        }
        // Environment variables in the setting are expanded, so a value such as %APPDATA%\Uploads
        // resolves to the real user folder before the directory is created.
        string path = System.Environment.ExpandEnvironmentVariables(uploadedFilePath);
        // If the upload folder cannot be created, the error is only written to the console and
        // start-up carries on.
        try
        {
            Directory.CreateDirectory(path);
            Console.WriteLine("The directory was created successfully at {0}.", Directory.GetCreationTime(path));
        }
        catch (Exception e)
        {
            Console.WriteLine("The process failed: {0}", e.ToString());
        }
        
        // The client mapping initialisation is called before its static config field is read for
        // the keyed registration below.
        new BlazorForNative.Client.MapperInitialization().Initialize();
        MapperConfiguration mapperConfig = Domain.Mappers.MapperInitialization.Initialize();

        // Registers two mappers: one keyed "Autogen" built from the client config, and one unkeyed
        // built from the domain config. A plain GetRequiredService<Mapper>, as used in StartData,
        // returns the unkeyed one.
        services.AddKeyedSingleton<Mapper>("Autogen", new Mapper(BlazorForNative.Client.MapperInitialization.config));
        services.AddSingleton<Mapper>(new Mapper(mapperConfig));
    }

    /// <summary>
    /// The data steps of the start: the one-time copy of old data, migrations, seed and backups, then
    /// the version and system log. False when the old data could not be copied, which ends the start.
    /// </summary>
    public static bool StartData(IServiceProvider appServices, IConfiguration configuration)
    {
        BackupService backupService = new(configuration);
        // The three connection settings are read as raw text, and each is expanded for environment
        // variables before use.
        string? destination = configuration["ConnectionStrings:BackupDestination"];
        string? source = configuration["ConnectionStrings:SQLiteSource"];
        string? oldSource = configuration["ConnectionStrings:SQLiteSourceOld"];

        // problem collects every failure before migration. A missing setting throws, the catch
        // turns it into true, and a true value stops the start before the database is touched.
        bool problem = false;
        try
        {
            if (destination == null) throw new Exception("BackupDestination is not set in the configuration.");
            if (source == null) throw new Exception("SQLiteSource is not set in the configuration.");
            if (oldSource == null) throw new Exception("SQLiteSourceOld is not set in the configuration.");

            Directory.CreateDirectory(Environment.ExpandEnvironmentVariables(destination));
            // The old data is copied only when the current database file does not exist yet and
            // the old one does, so later starts skip it. CopyDbandFiles' return value becomes the
            // problem flag directly.
            if (!File.Exists(Environment.ExpandEnvironmentVariables(source)))
                if (File.Exists(Environment.ExpandEnvironmentVariables(oldSource)))
                    problem = backupService.CopyDbandFiles();
        }
        catch (Exception ex)
        {
            problem = true;
        }

        if (problem)
        {
            return false;
        }

            // A scope is created because the context's options are scoped; disposing the scope
            // releases the context before the final backup.
            using (var scope = appServices.CreateScope())
            {
                var services = scope.ServiceProvider;

                // Get Instance of your DBContext and ensure Migration
                var dbContext = services.GetRequiredService<MelnelixBaseDbContext>();
                
                var mapper = services.GetRequiredService<Mapper>();
                // Migrations are applied only when some are pending, followed at once by a backup
                // called with true; with nothing pending, neither step runs.
                if (dbContext.Database.GetPendingMigrations().Any())
                {
                    dbContext.Database.Migrate();
                    backupService.CreateBackup(true);
                } 
                
                // Seeding runs on every start. Wait blocks the start-up thread until the
                // asynchronous seed and the manufacturer update finish, and rethrows their
                // failures here.
                SeedDatabase.Seed(dbContext, debugSeeding: false).Wait();
                
                // The respirator service is built by hand from the scoped context and the unkeyed
                // mapper rather than resolved from the container.
                var respiratorService = new RespiratorService(dbContext, mapper);
                respiratorService.UpdateManufacturersTenantId().Wait();
            }   
            // A backup called with false is taken on every start that gets this far, after the
            // scope and its context are disposed.
            backupService.CreateBackup(false);
        
        // The version and system details are logged only after the data steps have finished.
        Serilog.Log.Logger.Information("AccuFIT PC Software Version " + App.GetVersionString());
        SystemInfo.LogSystemInfo(Serilog.Log.Logger);
        return true;
    }
}

/// <summary>
/// Wraps the single SerialPort passed in; connecting, sending and received text all go through it,
/// and Connect must be called before data is sent.
/// </summary>
public class NativeSerialHandler : ISerialHandler
{
    SerialPort m_Port;

    public event ISerialHandler.SerialDataReceived OnSerialDataReceived;
    /// <summary>
    /// The port settings are fixed here: carriage return as the line end, 115200 baud, and a
    /// one-second write timeout after which Write throws a TimeoutException.
    /// </summary>
    public NativeSerialHandler(SerialPort port)
    {
        m_Port = port;
        m_Port.NewLine = "\r";
        m_Port.BaudRate = 115200;
        m_Port.DataReceived += DataReceivedHandler;
        m_Port.WriteTimeout = 1000;
    }

    /// <summary>
    /// SerialPort raises DataReceived on a secondary thread, so OnSerialDataReceived subscribers
    /// run off the UI thread. When nobody is subscribed, nothing is read and the data stays in the
    /// port buffer.
    /// </summary>
    private void DataReceivedHandler(
        object sender,
        SerialDataReceivedEventArgs e)
    {
        if (OnSerialDataReceived != null)
        {
            SerialPort sp = (SerialPort)sender;
            // ReadExisting returns whatever has arrived so far, so one device message can reach
            // subscribers in several pieces, or several messages in one piece.
            string indata = sp.ReadExisting();
            OnSerialDataReceived(indata);
        }
    }
    

    /// <summary>
    /// Write runs synchronously and the returned task is already complete, so awaiting it adds no
    /// asynchrony.
    /// </summary>
    public Task SendSerialData(string data)
    {
        m_Port.Write(data);
        return Task.FromResult(0);
    }

    public string Name()
    {
        return m_Port.PortName;
    }

    public DeviceConnectionType ConnectionType()
    {
        return DeviceConnectionType.Serial;
    }

    /// <summary>
    /// Open throws if the port is missing or already in use; the exception reaches the caller
    /// directly because the task is created only after Open returns.
    /// </summary>
    public Task Connect()
    {
        m_Port.Open();
        return Task.FromResult(0);
    }

    public Task Disconnect()
    {
        m_Port.Close();
        return Task.FromResult(0);
    }
}

/// <summary>
/// Writes Windows machine details to a Serilog logger as indented lines, gathered through WMI
/// queries; StartData calls it once at the end.
/// </summary>
internal class SystemInfo
{
    /// <summary>
    /// The main entry point to log all system information using Serilog.
    /// </summary>
    public static void LogSystemInfo(Serilog.ILogger log)
    {
        // --- System and Hardware Information ---
        log.Information("System info");

        // Each section runs in its own try, so a failed query or cast logs one error line and the
        // remaining sections still run.
        try { LogOperatingSystemInfo(log); } catch (Exception ex) { log.Error("Error while collecting operating system info: " + ex.Message); }
        try { LogHardwareInfo(log); } catch (Exception ex) { log.Error("Error while collecting hardware info: " + ex.Message); }
        try { LogInstalledUpdates(log); } catch (Exception ex) { log.Error("Error while collecting installed updates info: " + ex.Message); }
        try { LogInstalledDrivers(log); } catch (Exception ex) { log.Error("Error while collecting installed drivers info: " + ex.Message); }
        try { LogSilabsDrivers(log); } catch (Exception ex) { log.Error("Error while collecting silabs drivers info: " + ex.Message); }
        try { LogCpuInfo(log); } catch (Exception ex) { log.Error("Error while collecting CPU info: " + ex.Message); }
        try { LogRamInfo(log); } catch (Exception ex) { log.Error("Error while collecting RAM info: " + ex.Message); }
        try { LogDiskDriveInfo(log); } catch (Exception ex) { log.Error("Error while collecting disk drive info: " + ex.Message); }
        try { LogUsbControllerInfo(log); } catch (Exception ex) { log.Error("Error while collecting USB controller info: " + ex.Message); }
        try { LogBatteryInfo(log); } catch (Exception ex) { log.Error("Error while collecting battery info: " + ex.Message); }
    }

    // Helper to clean WMI date strings ("20251008211926.938401-300") to a readable format
    private static string ConvertWmiDateTime(string? wmiDate, bool dateOnly = false)
    {
        // Only the first 14 characters, in the pattern yyyyMMddHHmmss, are parsed; the fractional
        // seconds and the UTC offset after them are dropped. Null input or input shorter than 14
        // characters gives "Unknown/N/A".
        if (string.IsNullOrEmpty(wmiDate) || wmiDate.Length < 14)
            return "Unknown/N/A";
        try
        {
            if (DateTime.TryParseExact(
                    wmiDate.Substring(0, 14),
                    "yyyyMMddHHmmss",
                    System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, 
                    out DateTime parsedDate)
               )
            {
                if (dateOnly)
                {
                    return parsedDate.ToShortDateString();
                }

                // parsedDate has an unspecified Kind, so ToLocalTime treats it as UTC when
                // converting. The dateOnly branch above skips this conversion and uses the current
                // culture's short date format.
                return parsedDate.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss"); //Convert to string and place HH as 24hr or hh for 12 hr clock.
            }
        }
        catch 
        { 
            return wmiDate;

        }

        // Text that does not match the pattern is returned unchanged.
        return wmiDate;
    }
    
    
    /// <summary>
    /// Truncates a string to a maximum length, appending an ellipsis if needed.
    /// </summary>
    private static string Truncate(string? value, int maxLength)
    {
        if (string.IsNullOrEmpty(value)) return string.Empty;
        // A longer value is cut so the result, ellipsis included, is exactly maxLength long: with
        // maxLength 55, a 60-character name keeps its first 52 characters plus "...".
        return value.Length > maxLength ? value.Substring(0, maxLength - 3) + "..." : value;
    } 

    // ---------------------------------------------------------
    // SECTION: WMI Based Methods
    // ---------------------------------------------------------

    private static void LogOperatingSystemInfo(Serilog.ILogger log)
    {
        log.Information("  Operating System Info:");
        var query = "SELECT Caption, Version, OSArchitecture, LastBootUpTime FROM Win32_OperatingSystem";
        var searcher = new ManagementObjectSearcher(query);

        // Only the first returned row is logged; break stops the loop after it.
        foreach (ManagementObject os in searcher.Get())
        {
            log.Information($"    OS Name:         {os["Caption"]}");
            log.Information($"    Version:         {os["Version"]}");
            log.Information($"    Architecture:    {os["OSArchitecture"]}");
            log.Information($"    Last Boot Up:    {ConvertWmiDateTime(os["LastBootUpTime"]?.ToString())}");
            break; 
        }
    }
    
    private static void LogHardwareInfo(Serilog.ILogger log)
    {
        log.Information("  Hardware Info:");
        var query = "SELECT Manufacturer, Model, SystemType FROM Win32_ComputerSystem";
        var searcher = new ManagementObjectSearcher(query);

        foreach (ManagementObject comp in searcher.Get())
        {
            log.Information($"    Manufacturer:    {comp["Manufacturer"]}");
            log.Information($"    Model:           {comp["Model"]}");
            log.Information($"    System Type:     {comp["SystemType"]}");
            break;
        }
    }

    private static void LogInstalledUpdates(Serilog.ILogger log)
    {
        log.Information("  Windows Update Info:");
        // Only the HotFixID column of each row ends up in the log.
        var query = "SELECT HotFixID, InstalledOn, Description FROM Win32_QuickFixEngineering";
        var searcher = new ManagementObjectSearcher(query);
         var results = new List<string>();
        
        foreach (ManagementObject obj in searcher.Get())
        {
            string hotFixID = $"{obj["HotFixID"]}";
              results.Add($"    [KB ID: {hotFixID}]");
        }
        
        if (results.Count > 0)
        {
            // Every line has the same prefix, so sorting the lines orders them by update ID.
            results.Sort();
            foreach (var kb in results) log.Information(kb);
        }
        else log.Information("    No updates found via Win32_QuickFixEngineering.");
    }

    private static void LogInstalledDrivers(Serilog.ILogger log)
    {
        log.Information("  Installed Drivers Info:");
        // LIKE with % on both sides matches the word anywhere in the device name, so only
        // controllers, adapters, keyboards and mice are listed.
        var query = "SELECT DeviceName, DriverVersion, DriverProviderName, ClassGuid FROM Win32_PnPSignedDriver " + 
             "WHERE DeviceName LIKE '%Controller%' OR DeviceName LIKE '%Adapter%' OR DeviceName LIKE '%Keyboard%' OR DeviceName LIKE '%Mouse%'";
        
        var searcher = new ManagementObjectSearcher(query);
        int count = 0;
        // The header widths match the padding in the rows below: 55 characters for the name and 25
        // for the provider, with negative alignment padding on the right.
        log.Information($"    {"Device Name",-55} | {"Provider",-25} | Version");
        log.Information("    " + new string('-', 90));

        foreach (ManagementObject obj in searcher.Get())
        {
            log.Information($"    {Truncate(obj["DeviceName"]?.ToString(), 55),-55} | {Truncate(obj["DriverProviderName"]?.ToString(), 25),-25} | {obj["DriverVersion"]}");
            count++;
        }
        
        if (count == 0) log.Information("    No device drivers found matching common criteria.");
        else log.Information($"    Total matching drivers listed: {count}");
    }
    
    private static void LogSilabsDrivers(Serilog.ILogger log)
    {
        log.Information("  Silicon Labs Driver Info:");
        // Matches system drivers whose display name starts with "Silicon". For each match, every
        // WMI property is logged, followed by the version details of its driver file.
        var query = "SELECT * FROM Win32_SystemDriver WHERE DisplayName LIKE 'Silicon%'";
        var searcher = new ManagementObjectSearcher(query);
        int count = 0;

        foreach (ManagementObject obj in searcher.Get())
        {
            log.Information("    Properties:");
                // Loop through definitions
                foreach (PropertyData propDef in obj.Properties)
                {
                    // PropertyData allows you to get the name and value dynamically
                    log.Information($"      {propDef.Name}: {propDef.Value}");
                }
            // PathName is stripped of surrounding quotes and cut at the first space to leave the
            // file path; a missing PathName passes an empty string to GetVersionInfo.
            string? filePath = obj["PathName"]?.ToString()?.Trim('"').Split(' ')[0];
            FileVersionInfo fileInfo = FileVersionInfo.GetVersionInfo(filePath ?? "");
            log.Information($"    {fileInfo}");
            count++;
        }
        
        if (count == 0) log.Information("    No device drivers found matching common criteria.");
        else log.Information($"    Total matching drivers listed: {count}");
    }

    private static void LogCpuInfo(Serilog.ILogger log)
    {
        log.Information("  Processor Info:");
        var query = "SELECT Name, NumberOfCores, NumberOfLogicalProcessors, MaxClockSpeed FROM Win32_Processor";
        var searcher = new ManagementObjectSearcher(query);

        foreach (ManagementObject cpu in searcher.Get())
        {
            log.Information($"    Name:              {cpu["Name"]}");
            log.Information($"    Max Clock Speed:   {cpu["MaxClockSpeed"]} MHz");
            log.Information($"    Physical Cores:    {cpu["NumberOfCores"]}");
            log.Information($"    Logical Processors:{cpu["NumberOfLogicalProcessors"]}");
            break; 
        }
    }

    private static void LogRamInfo(Serilog.ILogger log)
    {
        log.Information("  RAM Info:");
        
        var compSearcher = new ManagementObjectSearcher("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem");
        foreach (ManagementObject mem in compSearcher.Get())
        {
            // The cast expects the WMI value to be boxed as ulong; any other type throws, and
            // LogSystemInfo logs the error. For example, 8589934592 bytes divided by 1024 three
            // times prints 8.00 GB.
            ulong bytesRam = (ulong)mem["TotalPhysicalMemory"];
            double gbRam = bytesRam / (1024.0 * 1024.0 * 1024.0);
            log.Information($"    Total Physical RAM: {gbRam:F2} GB ({bytesRam} bytes)");
            break;
        }
        
        var memSearcher = new ManagementObjectSearcher("SELECT Capacity, Manufacturer, Speed, DeviceLocator FROM Win32_PhysicalMemory");
        int count = 0;
        
        foreach (ManagementObject obj in memSearcher.Get())
        {
            // Each memory module row becomes one slot entry; count only decides whether the
            // no-modules line is printed.
            ulong capacityBytes = (ulong)obj["Capacity"];
            double gbModule = capacityBytes / (1024.0 * 1024.0 * 1024.0);
            
            log.Information($"    Slot: {obj["DeviceLocator"]}");
            log.Information($"      Capacity:   {gbModule:F2} GB");
            log.Information($"      Manufacturer: {obj["Manufacturer"]}");
            log.Information($"      Speed (MHz):  {obj["Speed"]}");
            count++;
        }
        
        if (count == 0) log.Information("    No individual memory modules found.");
    }

    private static void LogDiskDriveInfo(Serilog.ILogger log)
    {
        log.Information("  Disk Info:");
        var query = "SELECT Caption, Model, Size, InterfaceType, MediaType FROM Win32_DiskDrive";
        var searcher = new ManagementObjectSearcher(query);
        int count = 0;
        
        log.Information($"    {"Model",-50} | {"Size",-12} | Interface | Media Type");
        log.Information("    " + new string('-', 85));

        foreach (ManagementObject disk in searcher.Get())
        {
            // A missing Size is treated as zero bytes and prints as 0.00 GB.
            double gbSize = ((ulong?)disk["Size"] ?? 0) / (1024.0 * 1024.0 * 1024.0);
            
            // The size text is padded to 9 characters before the GB unit so the columns stay
            // aligned with the header.
            log.Information($"    {Truncate(disk["Model"]?.ToString(), 50),-50} | {$"{gbSize:F2}",-9} GB | {disk["InterfaceType"],-9} | {disk["MediaType"]}");
            count++;
        }
        if (count == 0) log.Information("    No disk drives found.");
    }

    private static void LogUsbControllerInfo(Serilog.ILogger log)
    {
        log.Information("  USB Controller Info:");
        var query = "SELECT Caption, Manufacturer FROM Win32_USBController";
        var searcher = new ManagementObjectSearcher(query);
        int count = 0;
        
        log.Information($"    {"Caption",-70} | Manufacturer");
        log.Information("    " + new string('-', 90));

        foreach (ManagementObject usbController in searcher.Get())
        {
            log.Information($"    {Truncate(usbController["Caption"]?.ToString(), 70),-70} | {usbController["Manufacturer"]}");
            count++;
        }
        if (count == 0) log.Information("    No USB controllers found.");
    }
    
    private static void LogBatteryInfo(Serilog.ILogger log)
    {
        log.Information("  Battery Info:");
        var query = "SELECT EstimatedChargeRemaining, BatteryStatus FROM Win32_Battery";
        var searcher = new ManagementObjectSearcher(query);
        
        int count = 0;
        foreach (ManagementObject battery in searcher.Get())
        {
            // count is raised before logging, so it also numbers the batteries starting at 1.
            count++;
            string level = battery["EstimatedChargeRemaining"]?.ToString() ?? "N/A";
            // A missing status is read as 0, which GetBatteryStatusText reports as "Unknown (0)";
            // the cast expects the WMI value to be boxed as ushort.
            string statusText = GetBatteryStatusText((ushort)(battery["BatteryStatus"] ?? (ushort)0));
        
            log.Information($"    Battery Found (ID: {count})");
            log.Information("      Charge Level:  " + level + "%");
            log.Information("      Power Status:  " + statusText);
        }
        
        if (count == 0) log.Information("    No Batteries");
    }
    
    private static string GetBatteryStatusText(ushort status)
    {
        // Maps Win32_Battery BatteryStatus codes 1 to 11 to text; any other value, including 0,
        // falls through to "Unknown (code)".
        return status switch
        {
            1  => "Other",
            2  => "Unknown",
            3  => "Fully Charged",
            4  => "Low",
            5  => "Critical",
            6  => "Charging",
            7  => "Charging and High",
            8  => "Charging and Low",
            9  => "Charging and Critical",
            10 => "Undefined",
            11 => "Partially Charged",
            _  => $"Unknown ({status})"
        };
    }
}
