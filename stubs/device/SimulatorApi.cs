// Stands in for the fit-test device behind the device simulator's HTTP service, the one SimulatedDevice
// calls through the DeviceSimulator.Api client: the routes and JSON shapes that client lists at its top,
// answered for this one device by its serial.
using Microsoft.AspNetCore.Mvc;

namespace FitTestDevice;

public static class SimulatorApi
{
    /// <summary>Api.Client.ProtocolAlgorithm.Individual: only the first exercise purges and samples the ambient.</summary>
    private const int IndividualAlgorithm = 1;

    public record ProtocolBody(int Algorithm, int AmbientPurge, int AmbientSample, int MaskPurge, List<ExerciseBody> Exercises);
    public record ExerciseBody(string? Name, int MaskSample);
    public record MacroBody(string? StatusMessage, int AmbientPurge, int AmbientSample, int MaskPurge, int MaskSample);
    public record RealtimeBody(int AmbientPurge, int AmbientSample, int MaskPurge, int IntervalMs, bool? N95Mode);
    public record WriteBody(string FileName, byte[] Contents);
    public record DatabaseBody(string? StoragePrefix, string? FileName);

    /// <summary>Builds the service for this device on the given URL (port 0 takes a free port).</summary>
    public static WebApplication Build(StandInDevice device, string url)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls(url);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var app = builder.Build();
        Map(app, device);
        return app;
    }

    private static void Map(WebApplication app, StandInDevice device)
    {
        app.MapGet("/api/Test", () => new[] { new { _dummySerial = device.Serial } });
        // Every other route names the device by its serial; another serial is not here.
        var routes = app.MapGroup("/api/Test/{serial}").AddEndpointFilter(async (context, next) =>
            context.HttpContext.Request.RouteValues["serial"] as string == device.Serial ? await next(context) : Results.NotFound());

        routes.MapGet("IsSupportedReadDBCompression", () => device.TransfersCompressed);
        routes.MapGet("IsSupportedWriteDB", () => device.TransfersCompressed);
        routes.MapGet("FData", () =>
        {
            var (density, sampleCount, errorFlag) = device.FData();
            return new { density, sampleCount, errorFlag };
        });
        routes.MapGet("DBList", () => device.Databases().Select(d => new { deviceSerial = device.Serial, storagePrefix = d.Prefix, fileName = d.File, size = d.Size }));
        routes.MapGet("BoardVersion", () => device.BoardVersion);
        routes.MapGet("ProductInfo", () => new { modelNumber = device.Model, firmwareVersion = device.Firmware, serialNumber = device.Serial });

        routes.MapPost("Connect", () => Results.Ok());
        routes.MapPost("Disconnect", () => Results.Ok());
        routes.MapPost("EnableRemote", () => device.Remote = true);
        routes.MapPost("DisableRemote", () => !(device.Remote = false));
        routes.MapPost("StartN95", () => device.N95 = true);
        routes.MapPost("StopN95", () => !(device.N95 = false));
        routes.MapPost("StopAction", () =>
        {
            device.Stop();
            return true;
        });

        // The report line as the device sends it; with no run going, an empty line (no report).
        routes.MapPost("ReadReport", () => Results.Json(device.Report() ?? ""));
        routes.MapPost("RequestReport", () => Results.Json(device.Report() ?? ""));

        routes.MapPost("StartMacroProtocol", (ProtocolBody protocol) =>
        {
            // The same macro SerialDevice sends for a protocol: its exercises, then a last ambient purge and sample.
            var steps = protocol.Exercises.Select((e, i) => protocol.Algorithm == IndividualAlgorithm && i != 0
                    ? new Step(e.Name ?? "", 0, 0, 0, e.MaskSample)
                    : new Step(e.Name ?? "", protocol.AmbientPurge, protocol.AmbientSample, protocol.MaskPurge, e.MaskSample))
                .Append(new Step("Ambient Purge/Sample", protocol.AmbientPurge, protocol.AmbientSample, 0, 0)).ToList();
            device.StartMacro(steps);
            return true;
        });
        routes.MapPost("StartMacroSingle", (MacroBody e) => StartMacro(device, new[] { e }));
        routes.MapPost("StartMacroList", (List<MacroBody> exercises) => StartMacro(device, exercises));
        routes.MapPost("StartRealtime", (RealtimeBody r) =>
        {
            device.StartRealtime(r.AmbientPurge, r.AmbientSample, r.MaskPurge, r.IntervalMs, r.N95Mode);
            return true;
        });
        routes.MapPost("SetValve", ([FromBody] int valve) =>
        {
            device.Valve = valve;
            return true;
        });

        routes.MapPost("WriteDB", (WriteBody write) =>
        {
            device.WriteDatabase(write.FileName, write.Contents);
            return true;
        });
        routes.MapPost("ReadDB", (DatabaseBody db) =>
        {
            var text = device.ReadDatabaseText(db.StoragePrefix ?? "", db.FileName ?? "");
            var size = device.Databases().FirstOrDefault(d => d.Prefix == db.StoragePrefix && d.File == db.FileName).Size;
            return text == null ? Results.NoContent() : Results.Json(new { deviceSerial = device.Serial, storagePrefix = db.StoragePrefix, fileName = db.FileName, size, data = text });
        });
    }

    private static bool StartMacro(StandInDevice device, IEnumerable<MacroBody> exercises)
    {
        device.StartMacro(exercises.Select(e => new Step(e.StatusMessage ?? "", e.AmbientPurge, e.AmbientSample, e.MaskPurge, e.MaskSample)).ToList());
        return true;
    }
}
