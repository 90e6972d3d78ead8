// Stands in for the fit-test device beside the program. Options (or DEVICE_<NAME> environment settings):
//   --serial FT0001 --firmware "Version 2.0.1" --model FT-100 --pro false
//   --ambient 5000      the ambient particle count
//   --fitfactor 150     the mask counts the ambient count divided by this
//   --network 127.0.0.1:5050   the program's TCP device listener (Devices:NetworkListenerPort); "none" stays off it
//   --simulator http://127.0.0.1:7110   serves the device simulator HTTP API there (off when not given)
// A number typed on standard input becomes the fit factor: 1 is an open sample tube (the particle
// check of a validation), 100000 a zero filter (its zero and maximum fit factor checks).
using System.Globalization;
using FitTestDevice;

var config = new ConfigurationBuilder().AddEnvironmentVariables("DEVICE_").AddCommandLine(args).Build();
var device = new StandInDevice(config["serial"] ?? "FT0001", config["firmware"] ?? "Version 2.0.1", config["model"] ?? "FT-100",
    bool.Parse(config["pro"] ?? "false"), double.Parse(config["ambient"] ?? "5000", CultureInfo.InvariantCulture),
    double.Parse(config["fitfactor"] ?? "150", CultureInfo.InvariantCulture));
Console.WriteLine($"Device {device.Serial} ({device.Model}, {device.Firmware}, board {device.BoardVersion}): ambient {device.Ambient}, fit factor {device.FitFactor}");

var network = config["network"] ?? "127.0.0.1:5050";
if (network != "none")
{
    var colon = network.LastIndexOf(':');
    _ = TextProtocol.JoinNetworkAsync(device, network[..colon], int.Parse(network[(colon + 1)..], CultureInfo.InvariantCulture), CancellationToken.None);
}

_ = Task.Run(() =>
{
    while (Console.ReadLine() is { } line)
    {
        if (double.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out var fitFactor) && fitFactor > 0)
        {
            device.FitFactor = fitFactor;
            Console.WriteLine($"Device {device.Serial}: fit factor {fitFactor}");
        }
    }
});

var simulator = config["simulator"];
if (simulator == null)
{
    await Task.Delay(Timeout.Infinite);
}
await SimulatorApi.Build(device, simulator!).RunAsync();
