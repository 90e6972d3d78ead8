// Stands in for the fit-test device: a particle counter with an ambient line and a mask line. It
// counts an ambient particle level and, through the mask, that level divided by the fit factor it is
// given (both with noise), runs the exercises of a macro or a realtime run phase by phase, and keeps
// the databases written to its SD store. TextProtocol and SimulatorApi put it on the program's joins.
using System.Globalization;
using System.IO.Compression;

namespace FitTestDevice;

/// <summary>One exercise of a macro: seconds of ambient purge, ambient sample, mask purge and mask sample.</summary>
public record Step(string Name, int AmbientPurge, int AmbientSample, int MaskPurge, int MaskSample);

public class StandInDevice
{
    /// <summary>The device takes a reading every tick.</summary>
    public const int TickMillis = 100;
    private const int TicksPerSecond = 1000 / TickMillis;
    private static readonly string[] PhaseNames = { "AP", "AS", "MP", "MS" };
    private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    public string Serial { get; }
    public string Firmware { get; }
    public string Model { get; }
    /// <summary>11 marks a Pro board.</summary>
    public int BoardVersion { get; }
    public double Ambient { get; }
    /// <summary>The mask line counts the ambient level divided by this.</summary>
    public double FitFactor { get; set; }

    public bool Remote { get; set; }
    public bool N95 { get; set; }
    /// <summary>The line counted while no run is going: 0 respirator (mask), 1 ambient.</summary>
    public int Valve { get; set; } = 1;

    /// <summary>Raised with each report a realtime run sends on its own, once per interval.</summary>
    public event Action<string>? ReportPushed;

    private readonly Random m_Random = new();
    private readonly Dictionary<(string Prefix, string File), byte[]> m_Databases = new();
    private readonly Dictionary<(string Prefix, string File), MemoryStream> m_Writes = new();
    private Run? m_Run;
    private int m_LastRunNumber;
    private int m_SampleCount;
    private double m_Density;

    private class Run
    {
        public int Number;
        public List<Step> Steps = new();
        /// <summary>Milliseconds between pushed reports; 0 for a macro. A realtime run samples the mask until stopped.</summary>
        public int Interval;
        public int Exercise, Phase, Ticks, SinceReport;
        public bool Finished;
        public double[] AmbientSum = Array.Empty<double>(), MaskSum = Array.Empty<double>();
        public int[] AmbientCount = Array.Empty<int>(), MaskCount = Array.Empty<int>();
    }

    public StandInDevice(string serial, string firmware, string model, bool pro, double ambient, double fitFactor)
    {
        Serial = serial;
        Firmware = firmware;
        Model = model;
        BoardVersion = pro ? 11 : 10;
        Ambient = ambient;
        FitFactor = fitFactor;
        Task.Run(async () =>
        {
            using var timer = new PeriodicTimer(TimeSpan.FromMilliseconds(TickMillis));
            while (await timer.WaitForNextTickAsync())
            {
                string? pushed;
                lock (this)
                {
                    pushed = Tick();
                }
                if (pushed != null)
                {
                    ReportPushed?.Invoke(pushed);
                }
            }
        });
    }

    /// <summary>Database transfer (WriteDB, compressed ReadDB) came with firmware 2.0.1.</summary>
    public bool TransfersCompressed =>
        Firmware.StartsWith("Version ") && Version.TryParse(Firmware["Version ".Length..], out var version) && version >= new Version(2, 0, 1);

    /// <summary>Starts a macro and returns its management number.</summary>
    public int StartMacro(List<Step> steps) => Start(steps, 0);

    /// <summary>Ambient purge and sample, mask purge, then the mask is sampled until the run is stopped.</summary>
    public int StartRealtime(int ambientPurge, int ambientSample, int maskPurge, int intervalMillis, bool? n95)
    {
        N95 = n95 ?? N95;
        // A standard board reports every second whatever interval it is given.
        return Start(new List<Step> { new("Realtime", ambientPurge, ambientSample, maskPurge, 0) }, Math.Max(BoardVersion == 11 ? intervalMillis : 1000, TickMillis));
    }

    private int Start(List<Step> steps, int interval)
    {
        lock (this)
        {
            var n = steps.Count;
            m_Run = new Run
            {
                Number = ++m_LastRunNumber, Steps = steps, Interval = interval, Finished = n == 0,
                AmbientSum = new double[n], MaskSum = new double[n], AmbientCount = new int[n], MaskCount = new int[n],
            };
            Advance(m_Run);
            Valve = Line(m_Run);
            return m_Run.Number;
        }
    }

    public void Stop()
    {
        lock (this)
        {
            m_Run = null;
        }
    }

    /// <summary>The report of the run with this management number ("AREPORT " and 31 fields), or null.</summary>
    public string? Report(int? number = null)
    {
        lock (this)
        {
            var run = m_Run;
            if (run == null || (number != null && number != run.Number))
            {
                return null;
            }
            var fields = new List<string> { run.Finished ? "F" : "R", (run.Exercise + 1).ToString(Invariant), PhaseNames[run.Phase], Format(m_Density) };
            double lastAmbient = 0;
            for (var i = 0; i < 13; i++)
            {
                if (i >= run.Steps.Count)
                {
                    // -1 ends the list of exercises.
                    fields.Add("-1");
                    fields.Add("-1");
                    continue;
                }
                // An exercise without an ambient sample keeps the last ambient the device measured.
                var ambient = run.AmbientCount[i] > 0 ? run.AmbientSum[i] / run.AmbientCount[i] : run.Steps[i].AmbientSample == 0 ? lastAmbient : 0;
                lastAmbient = ambient == 0 ? lastAmbient : ambient;
                fields.Add(Format(ambient));
                fields.Add(Format(run.MaskCount[i] > 0 ? run.MaskSum[i] / run.MaskCount[i] : 0));
            }
            fields.Add("00000000");
            return "AREPORT " + string.Join(",", fields);
        }
    }

    /// <summary>The last reading, the number of readings taken and the error flag.</summary>
    public (double Density, int SampleCount, string ErrorFlag) FData()
    {
        lock (this)
        {
            return (m_Density, m_SampleCount, "00000000");
        }
    }

    public static string Format(double value) => value.ToString("0.##", Invariant);

    private double Reading(bool mask)
    {
        var level = mask ? Ambient / FitFactor : Ambient;
        return level * (0.95 + 0.1 * m_Random.NextDouble());
    }

    /// <summary>Takes one reading; returns the report a realtime run sends now, if any.</summary>
    private string? Tick()
    {
        m_SampleCount++;
        m_Density = Reading(Valve == 0);
        var run = m_Run;
        if (run == null || run.Finished)
        {
            return null;
        }
        if (run.Phase == 1)
        {
            run.AmbientSum[run.Exercise] += m_Density;
            run.AmbientCount[run.Exercise]++;
        }
        else if (run.Phase == 3)
        {
            run.MaskSum[run.Exercise] += m_Density;
            run.MaskCount[run.Exercise]++;
        }
        run.Ticks++;
        Advance(run);
        if (!run.Finished && Line(run) != Valve)
        {
            // The next phase counts on the other line from now on.
            Valve = Line(run);
            m_Density = Reading(Valve == 0);
        }
        if (run.Interval == 0 || (run.SinceReport += TickMillis) < run.Interval)
        {
            return null;
        }
        run.SinceReport -= run.Interval;
        return Report();
    }

    /// <summary>Purge and sample of the ambient go through the ambient line (1), those of the mask through the mask line (0).</summary>
    private static int Line(Run run) => run.Phase >= 2 ? 0 : 1;

    /// <summary>Moves past the phases whose time is up, phases of zero seconds included.</summary>
    private static void Advance(Run run)
    {
        while (!run.Finished && run.Ticks >= PhaseTicks(run))
        {
            run.Ticks = 0;
            if (run.Phase < 3)
            {
                run.Phase++;
            }
            else if (run.Exercise < run.Steps.Count - 1)
            {
                run.Exercise++;
                run.Phase = 0;
            }
            else
            {
                run.Finished = true;
            }
        }
    }

    private static int PhaseTicks(Run run)
    {
        if (run.Interval > 0 && run.Phase == 3)
        {
            return int.MaxValue;
        }
        var step = run.Steps[run.Exercise];
        var seconds = run.Phase switch { 0 => step.AmbientPurge, 1 => step.AmbientSample, 2 => step.MaskPurge, _ => step.MaskSample };
        return seconds * TicksPerSecond;
    }

    /// <summary>The stored databases with the size a read transfers.</summary>
    public List<(string Prefix, string File, int Size)> Databases()
    {
        lock (this)
        {
            return m_Databases.Select(d => (d.Key.Prefix, d.Key.File, Transferred(d.Value).Length)).ToList();
        }
    }

    /// <summary>Bytes start to end (exclusive) of a database as a read transfers them, or null when there is none.</summary>
    public byte[]? ReadDatabase(string prefix, string file, int start, int end)
    {
        lock (this)
        {
            if (!m_Databases.TryGetValue((prefix, file), out var stored))
            {
                return null;
            }
            var bytes = Transferred(stored);
            start = Math.Clamp(start, 0, bytes.Length);
            return bytes[start..Math.Clamp(end, start, bytes.Length)];
        }
    }

    public bool HasDatabase(string prefix, string file)
    {
        lock (this)
        {
            return m_Databases.ContainsKey((prefix, file));
        }
    }

    /// <summary>Firmware before 2.0.1 sends a database as it is; later firmware sends it raw-deflate compressed.</summary>
    private byte[] Transferred(byte[] stored) => TransfersCompressed ? stored : Inflate(stored);

    /// <summary>Puts one packet of raw-deflate data at its offset; a packet at offset 0 begins the file anew.</summary>
    public void WriteDatabasePacket(string prefix, string file, int start, byte[] packet)
    {
        lock (this)
        {
            if (start == 0 || !m_Writes.ContainsKey((prefix, file)))
            {
                m_Writes[(prefix, file)] = new MemoryStream();
            }
            var stream = m_Writes[(prefix, file)];
            stream.Position = start;
            stream.Write(packet);
        }
    }

    /// <summary>Stores the written file when it has the compressed length the program names and inflates.</summary>
    public bool FinishDatabaseWrite(string prefix, string file, int length)
    {
        lock (this)
        {
            if (!m_Writes.Remove((prefix, file), out var stream) || stream.Length != length)
            {
                return false;
            }
            var bytes = stream.ToArray();
            Inflate(bytes);
            m_Databases[(prefix, file)] = bytes;
            return true;
        }
    }

    /// <summary>The simulator API's write: the file's plain contents onto the SD store.</summary>
    public void WriteDatabase(string file, byte[] contents)
    {
        lock (this)
        {
            m_Databases[("SD", file)] = Deflate(contents);
        }
    }

    /// <summary>The simulator API's read: a database's contents as text, or null when there is none.</summary>
    public string? ReadDatabaseText(string prefix, string file)
    {
        lock (this)
        {
            return m_Databases.TryGetValue((prefix, file), out var stored) ? System.Text.Encoding.UTF8.GetString(Inflate(stored)) : null;
        }
    }

    private static byte[] Deflate(byte[] bytes)
    {
        using var output = new MemoryStream();
        using (var deflate = new DeflateStream(output, CompressionMode.Compress))
        {
            deflate.Write(bytes);
        }
        return output.ToArray();
    }

    private static byte[] Inflate(byte[] bytes)
    {
        using var output = new MemoryStream();
        using (var inflate = new DeflateStream(new MemoryStream(bytes), CompressionMode.Decompress))
        {
            inflate.CopyTo(output);
        }
        return output.ToArray();
    }
}
