// Stands in for the fit-test device's text protocol (the one SerialDevice speaks): commands end with a
// CR, each reply line ends with CR LF. Joins the program as a network device: it connects to the
// program's TCP device listener, answers each command line, and sends a realtime run's reports on its own.
using System.Globalization;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace FitTestDevice;

public static class TextProtocol
{
    /// <summary>The reply lines to one command; a command the device cannot carry out gets an "ER" line.</summary>
    public static string[] Answer(StandInDevice device, string command)
    {
        try
        {
            return AnswerOrNull(device, command) ?? new[] { "ER " + command };
        }
        catch (Exception)
        {
            return new[] { "ER " + command };
        }
    }

    private static string[]? AnswerOrNull(StandInDevice device, string command)
    {
        switch (command)
        {
            case "PINFO":
                return new[] { "PINFOOK", $"{device.Model},{device.Firmware},{device.Serial}" };
            case "BV":
                return new[] { "BV" + device.BoardVersion };
            case "REMOTE1":
            case "REMOTE0":
                device.Remote = command == "REMOTE1";
                return new[] { "REMOTEOK" };
            case "H1":
            case "H0":
                device.N95 = command == "H1";
                return new[] { command + "OK" };
            case "F":
                var (density, count, flag) = device.FData();
                return new[] { "AF", $"{StandInDevice.Format(density)};{count};{flag}" };
            case "LISTDBS":
                // Each entry ends with '|'; with none the line is a lone '|', as an empty line would not be sent.
                var list = string.Concat(device.Databases().Select(d => $"{d.Prefix}:{d.File}:{d.Size}|"));
                return new[] { "LISTDBSOK", list.Length == 0 ? "|" : list };
        }
        if (command.StartsWith("VALVE"))
        {
            device.Valve = int.Parse(command["VALVE".Length..], CultureInfo.InvariantCulture);
            return new[] { "VALVEOK" };
        }
        if (command.StartsWith("MACRO"))
        {
            // MACRO<count>,<name>,<ambient purge>,<ambient sample>,<mask purge>,<mask sample>,...
            var fields = command["MACRO".Length..].Split(',');
            var count = int.Parse(fields[0], CultureInfo.InvariantCulture);
            if (fields.Length != 1 + count * 5)
            {
                return null;
            }
            var steps = Enumerable.Range(0, count).Select(i => new Step(fields[1 + i * 5],
                Int(fields[2 + i * 5]), Int(fields[3 + i * 5]), Int(fields[4 + i * 5]), Int(fields[5 + i * 5]))).ToList();
            return new[] { "AMACRO" + device.StartMacro(steps) };
        }
        if (command.StartsWith("REALTIME "))
        {
            // REALTIME <ambient purge>,<ambient sample>,<mask purge>,<interval ms>[,True|False]
            var fields = command["REALTIME ".Length..].Split(',');
            bool? n95 = fields.Length > 4 ? bool.Parse(fields[4]) : null;
            return new[] { "AREALTIME" + device.StartRealtime(Int(fields[0]), Int(fields[1]), Int(fields[2]), Int(fields[3]), n95) };
        }
        if (command.StartsWith("REPORT"))
        {
            var report = device.Report(Int(command["REPORT".Length..]));
            return report == null ? null : new[] { report };
        }
        if (command.StartsWith("MSTOP"))
        {
            device.Stop();
            return new[] { "MSTOPOK" };
        }
        if (command.StartsWith("DONEREADDB"))
        {
            var (prefix, file, _) = DatabaseFields(command["DONEREADDB".Length..], 1);
            return device.HasDatabase(prefix, file) ? new[] { "DONEREADDBOK", prefix + file } : null;
        }
        if (command.StartsWith("DONEWRITEDB"))
        {
            var (prefix, file, tail) = DatabaseFields(command["DONEWRITEDB".Length..], 1);
            return device.FinishDatabaseWrite(prefix, file, Int(tail[0])) ? new[] { "DONEWRITEDBOK", prefix + file } : null;
        }
        if (command.StartsWith("READDB"))
        {
            // READDB<prefix>;<file>;<start>;<end>: the bytes in base64 and the base64 SHA-1 of them.
            var (prefix, file, tail) = DatabaseFields(command["READDB".Length..], 2);
            var bytes = device.ReadDatabase(prefix, file, Int(tail[0]), Int(tail[1]));
            return bytes == null ? null : new[] { "READDBOK", Convert.ToBase64String(bytes) + ";" + Convert.ToBase64String(SHA1.HashData(bytes)) };
        }
        if (command.StartsWith("WRITEDB"))
        {
            // WRITEDB<prefix>;<file>;<start>;<base64 packet>;<base64 SHA-1>: a packet that fails its check is refused.
            var (prefix, file, tail) = DatabaseFields(command["WRITEDB".Length..], 3);
            var packet = Convert.FromBase64String(tail[1]);
            if (!SHA1.HashData(packet).SequenceEqual(Convert.FromBase64String(tail[2])))
            {
                return null;
            }
            device.WriteDatabasePacket(prefix, file, Int(tail[0]), packet);
            return new[] { "WRITEDBOK", tail[0] };
        }
        return null;
    }

    private static int Int(string text) => int.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>Splits "prefix;file;...": the last fields are taken from the end, so a ';' in the file name stays in it.</summary>
    private static (string Prefix, string File, string[] Tail) DatabaseFields(string text, int tailCount)
    {
        var parts = text.Split(';');
        if (parts.Length < 2 + tailCount)
        {
            throw new FormatException();
        }
        return (parts[0], string.Join(";", parts[1..^tailCount]), parts[^tailCount..]);
    }

    /// <summary>
    /// Joins the program's TCP device listener and answers it; when the connection cannot be made or
    /// ends, it tries again every 2 seconds.
    /// </summary>
    public static async Task JoinNetworkAsync(StandInDevice device, string host, int port, CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            try
            {
                using var client = new TcpClient();
                await client.ConnectAsync(host, port, token);
                Console.WriteLine($"Device {device.Serial} joined the device listener at {host}:{port}");
                await ServeAsync(device, client.GetStream(), token);
                Console.WriteLine($"Device {device.Serial} left the device listener at {host}:{port}");
            }
            catch (Exception e) when (e is SocketException or IOException)
            {
            }
            await Task.Delay(2000, token);
        }
    }

    private static async Task ServeAsync(StandInDevice device, NetworkStream stream, CancellationToken token)
    {
        var gate = new object();
        void Send(IEnumerable<string> lines)
        {
            var bytes = Encoding.ASCII.GetBytes(string.Concat(lines.Select(line => line + "\r\n")));
            lock (gate)
            {
                stream.Write(bytes);
            }
        }
        Action<string> push = report =>
        {
            try
            {
                Send(new[] { report });
            }
            catch (Exception e) when (e is IOException or ObjectDisposedException)
            {
            }
        };
        device.ReportPushed += push;
        try
        {
            var buffer = new byte[16384];
            var line = new StringBuilder();
            int read;
            while ((read = await stream.ReadAsync(buffer, token)) > 0)
            {
                foreach (var c in Encoding.ASCII.GetString(buffer, 0, read))
                {
                    if (c != '\r' && c != '\n')
                    {
                        line.Append(c);
                        continue;
                    }
                    if (line.Length > 0)
                    {
                        Send(Answer(device, line.ToString()));
                    }
                    line.Clear();
                }
            }
        }
        finally
        {
            device.ReportPushed -= push;
        }
    }
}
