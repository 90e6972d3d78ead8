// The device jobs through the program's own device classes against the stand-in device (stubs/device):
// SerialDevice over the program's TcpSerialHandler on a device listener, as AppState joins a network
// device, and SimulatedDevice through the DeviceSimulator.Api client, as AppState joins the simulator's.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Api.Client;
using BlazorForNative;
using BlazorSharedUI;
using FitTestDevice;
using Microsoft.AspNetCore.Builder;
using RenneRix;

namespace Device.Tests;

/// <summary>
/// Helpers shared by both device test classes: a short protocol, a fit test runner and a database
/// text to write.
/// </summary>
internal static class Jobs
{
    /// <summary>
    /// Zero purges, one-unit samples and two exercises keep a run short enough to finish inside
    /// RunFitTest's wait.
    /// </summary>
    public static ProtocolModel Protocol(ProtocolAlgorithm algorithm) => new()
    {
        Algorithm = algorithm, AmbientPurge = 0, AmbientSample = 1, MaskPurge = 0,
        Exercises = new List<ProtocolExerciseModel> { new() { Name = "normal breathing", MaskSample = 1 }, new() { Name = "deep breathing", MaskSample = 1 } },
    };

    /// <summary>Runs a fit test as the new fit test page does and waits for its end.</summary>
    public static async Task<FitTest> RunFitTest(RenneRix.Device device, ProtocolAlgorithm algorithm, double passLevel)
    {
        var fitTest = new FitTest(device, false);
        fitTest.Run(Protocol(algorithm), new RespiratorModel { FitFactorPassLevel = passLevel }, false, 1000, 30);
        // Polls every 100 ms at most 200 times, so a run gets about 20 seconds before the
        // Completed assertion fails.
        for (var i = 0; i < 200 && !fitTest.Completed; i++)
        {
            await Task.Delay(100);
        }
        Assert.True(fitTest.Completed);
        Assert.False(fitTest.Errored);
        return fitTest;
    }

    /// <summary>A database of people as the program writes one, large enough to take several packets.</summary>
    public static string Database() => string.Join("\n", Enumerable.Range(0, 400).Select(i => $"{{\"person\":{i},\"id\":\"{Guid.NewGuid()}\"}}"));
}

/// <summary>
/// Each test joins a fresh StandInDevice over loopback; Dispose cancels m_Stop, which ends
/// JoinNetworkAsync's reconnect loop once the connection drops.
/// </summary>
public class NetworkDeviceTests : IDisposable
{
    private readonly CancellationTokenSource m_Stop = new();

    public void Dispose() => m_Stop.Cancel();

    /// <summary>The device joins a device listener; the device is built, connected and read as AppState.AddNetworkDevice does.</summary>
    private async Task<RenneRix.Device> Join(StandInDevice device)
    {
        // Port 0 lets the system choose a free port, read back from LocalEndpoint, so tests do not
        // collide.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        _ = TextProtocol.JoinNetworkAsync(device, "127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, m_Stop.Token);
        var client = await listener.AcceptTcpClientAsync();
        // Only one device is expected, so the listener stops after the single accept; the accepted
        // client stays open.
        listener.Stop();
        var dev = new SerialDevice(new TcpSerialHandler(client));
        await dev.Connect();
        Assert.True(await dev.ReadInfo());
        return dev;
    }

    [Fact]
    public async Task ReadsDeviceInfo()
    {
        // The last constructor argument sets the fit factor the device reports: 50 gives an
        // overall fit factor asserted within 40 to 60, 100 a realtime ratio within 80 to 120, 150
        // a result within 120 to 180.
        var dev = await Join(new StandInDevice("NET-1", "Version 2.0.1", "FT-100", true, 5000, 150));

        var info = dev.GetInfo();
        Assert.Equal("NET-1", info.SerialNumber);
        Assert.Equal("Version 2.0.1", info.FirmwareVersion);
        // The network path reports the model as FT-100 Pro, while the simulated device keeps
        // FT-100.
        Assert.Equal("FT-100 Pro", info.Model);
        Assert.Equal(DeviceConnectionType.Network, info.ConnectionType);
        Assert.True(dev.IsSupportedWriteDB());
    }

    [Fact]
    public async Task FitTestEndsWithTheDevicesFitFactor_FailingBelowPassLevel()
    {
        var dev = await Join(new StandInDevice("NET-2", "Version 2.0.1", "FT-100", false, 5000, 50));

        // A pass level of 100 above the device's fit factor of 50 makes the test fail; FailedEarly
        // false shows it still ran every exercise.
        var fitTest = await Jobs.RunFitTest(dev, ProtocolAlgorithm.UseExerciseAmbients, 100);

        Assert.InRange(fitTest.OverallFitFactor!.Value, 40, 60);
        Assert.True(fitTest.Failed);
        Assert.False(fitTest.FailedEarly);
    }

    [Fact]
    public async Task RealtimeReportsAmbientAndMask_ThenAmbientMode()
    {
        var dev = await Join(new StandInDevice("NET-3", "Version 2.0.1", "FT-100", true, 5000, 100));
        Assert.True(await dev.EnableRemote(true));
        Assert.True(await dev.StartRealtime(0, 1, 0, 250));

        Report? report = null;
        // Reads at most 20 reports, stopping at the first one in the mask phase.
        for (var i = 0; i < 20 && report?.Phase != ExercisePhase.Mask; i++)
        {
            report = await dev.ReadReport();
        }

        Assert.Equal(ExercisePhase.Mask, report!.Phase);
        // Ambient density over the current mask density is the realtime fit factor, built near
        // 100, so 80 to 120 allows for noise.
        Assert.InRange(report.Exercises[0].AmbientSampleDensity / report.Density, 80, 120);
        Assert.True(await dev.StopAction(true));
        Assert.True(await dev.SetValve(RenneRix.Device.DeviceValve.Mask));
        // With the valve switched to the mask after stopping, the F reply's density is expected
        // near 50, consistent with a fit factor of 100.
        var data = await dev.GetFData();
        Assert.Equal("00000000", data!.Value.ErrorFlag);
        Assert.InRange(data.Value.Density, 40, 60);
    }

    [Fact]
    public async Task WrittenDatabaseIsListedAndReadBack()
    {
        var dev = await Join(new StandInDevice("NET-4", "Version 2.0.1", "FT-100", false, 5000, 150));
        var text = Jobs.Database();

        // The 400-line database takes several packets, so this exercises the packet loop and its
        // final write step.
        Assert.True(await dev.WriteDB("Org_12-13-2026_103000.mfdb", Encoding.UTF8.GetBytes(text)));
        var db = Assert.Single((await dev.GetDBList())!);
        // The listing names the device serial, the SD storage prefix and the file name as written.
        Assert.Equal(("NET-4", "SD", "Org_12-13-2026_103000.mfdb"), (db.DeviceSerial, db.StoragePrefix, db.FileName));

        // Reading back the exact text shows the packets were stored and joined in order.
        Assert.Equal(text, (await dev.ReadDB(db)).Data);
    }
}

/// <summary>
/// IAsyncLifetime starts the simulator API before each test and disposes it afterwards, so each
/// test sees a fresh device.
/// </summary>
public class SimulatedDeviceTests : IAsyncLifetime
{
    private readonly StandInDevice m_Device = new("SIM-1", "Version 2.1.0", "FT-100", false, 5000, 150);
    private WebApplication m_Simulator = null!;
    private string m_Url = "";

    public async Task InitializeAsync()
    {
        // Port 0 picks a free port; the real address comes from Urls after StartAsync.
        m_Simulator = SimulatorApi.Build(m_Device, "http://127.0.0.1:0");
        await m_Simulator.StartAsync();
        m_Url = m_Simulator.Urls.First();
    }

    public async Task DisposeAsync() => await m_Simulator.DisposeAsync();

    /// <summary>
    /// The devices the simulator lists, each built, connected and read as AppState.InitDevices does,
    /// with the simulator address the program's setting gives.
    /// </summary>
    private async Task<SimulatedDevice> Join()
    {
        // SimulatorUrl is static and must be set before a SimulatedDevice is created or connected.
        SimulatedDevice.SimulatorUrl = m_Url;
        var listed = await new DeviceSimulator.Api.Client(m_Url, new HttpClient()).Test_GetAsync();
        // Assert.Single requires the simulator to list exactly the one device it was built with.
        var dev = new SimulatedDevice(Assert.Single(listed!)._dummySerial);
        await dev.Connect();
        Assert.True(await dev.ReadInfo());
        return dev;
    }

    [Fact]
    public async Task ReadsDeviceInfo()
    {
        var dev = await Join();

        var info = dev.GetInfo();
        Assert.Equal("SIM-1", info.SerialNumber);
        Assert.Equal("Version 2.1.0", info.FirmwareVersion);
        Assert.Equal("FT-100", info.Model);
        Assert.True(dev.IsSupportedWriteDB());
    }

    [Fact]
    public async Task TwoAmbientFitTestEndsWithTheDevicesFitFactor()
    {
        var dev = await Join();

        // With the device's fit factor of 150, the two-ambient result lands within 120 to 180,
        // above the pass level of 100.
        var fitTest = await Jobs.RunFitTest(dev, ProtocolAlgorithm.UseTwoAmbientExercises, 100);

        Assert.InRange(fitTest.OverallFitFactor!.Value, 120, 180);
        Assert.False(fitTest.Failed);
    }

    [Fact]
    public async Task WrittenDatabaseIsListedAndReadBack()
    {
        var dev = await Join();
        var text = Jobs.Database();

        Assert.True(await dev.WriteDB("Org_12-13-2026_103000.mfdb", Encoding.UTF8.GetBytes(text)));
        var db = Assert.Single(await dev.GetDBList());

        Assert.Equal(text, (await dev.ReadDB(db)).Data);
    }
}
