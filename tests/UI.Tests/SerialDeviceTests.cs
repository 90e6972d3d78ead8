/*
 * Drives SerialDevice through a fake serial handler that answers each command from a lookup
 * function. The tests check the commands sent, the parsing of device info, reports and densities,
 * and that a timed-out wait stops polling. Every reply arrives in two halves, so parsing must join
 * a line that was cut mid-way.
 */
using System.Globalization;
using BlazorSharedUI;
using RenneRix;

using Xunit;

namespace UI.Tests;

public class SerialDeviceTests
{
    /// <summary>
    /// Answers each command line the way the fit-test device does, in two chunks split inside a line
    /// as a serial port hands them on, and keeps what was sent.
    /// </summary>
    private class DeviceSerialHandler(Func<string, string?> answer) : ISerialHandler
    {
        public event ISerialHandler.SerialDataReceived? OnSerialDataReceived;
        public List<string> Sent { get; } = new();

        public Task SendSerialData(string data)
        {
            Sent.Add(data);
            // The trailing carriage return is trimmed so the answer function can match bare
            // commands, while Sent keeps it, as the last assertion of the first test shows.
            var reply = answer(data.TrimEnd('\r'));
            if (reply != null)
            {
                // For "BV11\r\n" (6 chars) the halves are "BV1" and "1\r\n", so the device sees a
                // line cut in two.
                OnSerialDataReceived?.Invoke(reply[..(reply.Length / 2)]);
                OnSerialDataReceived?.Invoke(reply[(reply.Length / 2)..]);
            }
            return Task.CompletedTask;
        }

        public Task Connect() => Task.CompletedTask;
        public Task Disconnect() => Task.CompletedTask;
        public DeviceConnectionType ConnectionType() => default;
        public string Name() => "test port";
    }

    [Fact]
    public async Task ReadsDeviceInfoAndAReport()
    {
        // Finished, exercise 2, mask sample, density 1234.5, two exercises (ambient, mask) then -1, no error.
        var pairs = new[] { "3000", "10", "2900", "5", "-1", "-1" }.Concat(Enumerable.Repeat("0", 20));
        // The report ends with an eight-digit field after the pairs. Two real pairs, then -1,-1
        // and twenty zeros, fill the rest.
        var report = "AREPORT F,2,MS,1234.5," + string.Join(",", pairs) + ",00000000";
        // Commands with no entry get null, so the handler raises no data for them.
        var handler = new DeviceSerialHandler(command => command switch
        {
            "PINFO" => "PINFOOK\r\nLimerick,Version 2.0.1,SN1234\r\n",
            "BV" => "BV11\r\n",
            "REMOTE1" or "REMOTE0" => "REMOTEOK\r\n",
            "MACRO1,Normal Breathing,4,5,6,7" => "AMACRO7\r\n",
            "REPORT7" => report + "\r\n",
            _ => null
        });
        var device = new SerialDevice(handler);
        await device.Connect();

        // ReadInfo is expected to send PINFO, REMOTE1, BV and REMOTE0 in that order, as the final
        // Sent check asserts.
        Assert.True(await device.ReadInfo());
        var info = device.GetInfo();
        Assert.Equal("SN1234", info.SerialNumber);
        Assert.Equal("Limerick Pro", info.Model);
        Assert.Equal("Version 2.0.1", info.FirmwareVersion);
        Assert.True(device.IsPro);

        Assert.True(await device.StartMacro("Normal Breathing", 4, 5, 6, 7));
        var received = await device.RequestReport();
        Assert.NotNull(received);
        Assert.Equal("F", received.State);
        Assert.Equal(2, received.CurrentExercise);
        Assert.Equal(1234.5f, received.Density);
        Assert.Equal([3000f, 2900f], received.Exercises.Select(e => e.AmbientSampleDensity));
        Assert.Equal([10f, 5f], received.Exercises.Select(e => e.MaskSampleDensity));
        // Every command goes out with a trailing carriage return. This list is the whole exchange
        // of both calls, in order.
        Assert.Equal(["PINFO\r", "REMOTE1\r", "BV\r", "REMOTE0\r", "MACRO1,Normal Breathing,4,5,6,7\r", "REPORT7\r"], handler.Sent);
    }

    [Fact]
    public async Task DensityIsReadWithItsDotUnderACommaCulture()
    {
        var culture = CultureInfo.CurrentCulture;
        // de-DE uses a comma as decimal separator, so reading 1234.5 correctly shows the parse
        // does not follow the current culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var device = new SerialDevice(new DeviceSerialHandler(command => command == "F" ? "AF\r\n1234.5;5;00000000\r\n" : null));
            await device.Connect();
            Assert.Equal(1234.5, (await device.GetFData())!.Value.Density);
        }
        finally
        {
            // Restored in finally so a failing assertion does not leave later code on the German
            // culture.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public async Task AWaitThatTimesOutStopsPolling()
    {
        var device = new SerialDevice(new DeviceSerialHandler(_ => null));
        var polls = 0;
        // The condition counts each call and never holds, since the incremented count is always
        // positive. The wait is therefore expected to return false.
        Assert.False(await device.WaitUntil(() => Interlocked.Increment(ref polls) < 0, null, 5, 50));
        await Task.Delay(100);
        var afterTimeout = Volatile.Read(ref polls);
        // If polling went on after the timeout, the count would grow during this extra delay and
        // the equality would fail.
        await Task.Delay(200);
        Assert.Equal(afterTimeout, Volatile.Read(ref polls));
    }
}
