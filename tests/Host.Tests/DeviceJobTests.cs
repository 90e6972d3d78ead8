using System.Diagnostics;
using Api.Client;
using Api.Client.Factories;
using BlazorSharedUI;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Host.Tests;

/// <summary>
/// The device jobs of the Devices and New Fit Test pages through the program's AppState, with the
/// stand-in device (stubs/device) started beside it as the README starts it, serving the device
/// simulator's API that the program's setting Devices:SimulatorUrl points at.
/// </summary>
[Collection("program")]
public class DeviceJobTests(ProgramStart program) : IDisposable
{
    readonly string serial = "SIM" + Guid.NewGuid().ToString("N")[..6];
    readonly List<IDisposable> owned = [];

    public void Dispose()
    {
        foreach (var item in Enumerable.Reverse(owned))
            item.Dispose();
    }

    /// <summary>The stand-in device as a simulator on a free loopback port; gives its address.</summary>
    string StartDevice(double fitFactor)
    {
        // Built beside this test project (bin/<Configuration>/<framework>), run as built: "dotnet run" would
        // restore in the home folder the program's tests set.
        var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));
        var root = output.Parent!.Parent!.Parent!.Parent!.Parent!.FullName;
        var dll = Path.Combine(root, "stubs", "device", "bin", output.Parent.Name, output.Name, "FitTestDevice.dll");
        var device = Process.Start(new ProcessStartInfo("dotnet", [dll,
            "--serial", serial, "--fitfactor", fitFactor.ToString(), "--network", "none", "--simulator", "http://127.0.0.1:0"])
            { RedirectStandardOutput = true, RedirectStandardInput = true })!;
        owned.Add(new Stop(device));
        var url = new TaskCompletionSource<string>();
        device.OutputDataReceived += (_, e) =>
        {
            if (e.Data?.Contains("Now listening on: ") == true)
                url.TrySetResult(e.Data[(e.Data.IndexOf("http"))..].Trim());
        };
        device.BeginOutputReadLine();
        Assert.True(url.Task.Wait(TimeSpan.FromSeconds(120)), "the stand-in device did not start");
        return url.Task.Result;
    }

    sealed class Stop(Process process) : IDisposable
    {
        public void Dispose()
        {
            process.Kill(true);
            process.WaitForExit();
            process.Dispose();
        }
    }

    /// <summary>The program started with its simulator setting at the stand-in device.</summary>
    WebApplicationFactory<Program> StartProgram(string simulatorUrl)
    {
        var started = program.Start();
        owned.Add(started);
        var app = started.WithWebHostBuilder(b => b
            .UseSetting("Devices:SimulatorUrl", simulatorUrl)
            .UseSetting("Devices:NetworkListenerPort", "0"));
        owned.Add(app);
        return app;
    }

    /// <summary>The AppState a window of the program gets (as ProgramUi.Open builds it).</summary>
    AppState NewAppState(WebApplicationFactory<Program> app, MemoryLocalStorage storage)
    {
        var ui = new BunitContext();
        owned.Add(ui);
        var state = new AppState(app.Services.GetRequiredService<BaseClientFactory>(), storage,
            ui.Services.GetRequiredService<NavigationManager>(), app.Services.GetRequiredService<IConfiguration>());
        owned.Add(state);
        return state;
    }

    [Fact]
    public async Task SimulatorDeviceIsListedOnceAfterRefreshAndRegisteredBySerial()
    {
        var app = StartProgram(StartDevice(150));
        var state = NewAppState(app, new MemoryLocalStorage());

        await state.InitDevices();
        Assert.Single(state.ConnectedDevices, d => d.GetInfo().SerialNumber == serial);
        // "Refresh Devices" on the Devices page.
        await state.DeinitDevices();
        await state.InitDevices();

        Assert.Single(state.ConnectedDevices, d => d.GetInfo().SerialNumber == serial);
        var saved = await app.Services.GetRequiredService<BaseClientFactory>().GetClient().RenneRix_GetBySerialAsync(serial);
        Assert.Equal(serial, saved.SerialNumber);
    }

    [Fact]
    public async Task EndOnFitFactorFailIsKeptAndEndsALowFitTestEarly()
    {
        var app = StartProgram(StartDevice(50));
        var storage = new MemoryLocalStorage();
        await NewAppState(app, storage).setFitTestSettings(true, 0, 0, 0, 0, 0, false, false, "");
        var state = NewAppState(app, storage);
        Assert.True((await state.getFitTestSettings()).endOnFitFactorFail);
        await state.InitDevices();
        var device = state.ConnectedDevices.Single(d => d.GetInfo().SerialNumber == serial);

        // As NewFitTest starts a test, with three exercises so that the end comes before the last.
        var fitTest = new FitTest(device, false);
        var protocol = new ProtocolModel { Algorithm = ProtocolAlgorithm.UseExerciseAmbients, AmbientPurge = 0, AmbientSample = 1, MaskPurge = 0,
            Exercises = [new() { Name = "normal breathing", MaskSample = 1 }, new() { Name = "deep breathing", MaskSample = 1 }, new() { Name = "talking", MaskSample = 5 }] };
        fitTest.Run(protocol, new RespiratorModel { FitFactorPassLevel = 100 }, state.FitTestSetting.endOnFitFactorFail, 1000, 30);
        for (var i = 0; i < 100 && !fitTest.Completed; i++)
            await Task.Delay(100);

        Assert.True(fitTest.Completed);
        Assert.True(fitTest.FailedEarly);
        Assert.True(fitTest.Failed);
    }
}
