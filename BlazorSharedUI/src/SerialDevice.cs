/*
 * Drives a device over a line-based serial text protocol. Commands end in a carriage return and go
 * out through an ISerialHandler. Incoming text is split into lines by SerialDataReceived, and
 * ProcessLine matches each line against a static table of response prefixes, gathers the follow-up
 * lines that entry asks for, and runs its handler, which updates fields on this instance. Public
 * operations send a command and then poll through WaitUntil for the field the matching handler
 * sets, sometimes retrying via DoCommandRetries; a timeout records the command in CommandError.
 * Database files move in Base64 packets with SHA-1 checksums, Deflate-compressed on writes, and on
 * reads when the firmware version allows it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using RenneRix;
using Api.Client;
using Serilog;
using Serilog.Events;

#nullable enable

namespace BlazorSharedUI;

public class SerialDevice : Device
{
    /// <summary>
    /// All sending and connecting goes through this handler, and its data event feeds
    /// SerialDataReceived from construction onward.
    /// </summary>
    private readonly ISerialHandler m_Handler;
    private static readonly ILogger logger = Log.ForContext<SerialDevice>();

    /// <summary>
    /// LineCount constants give how many extra lines follow the response line before its handler
    /// runs; product info sends one line after PINFOOK, holding model, firmware and serial.
    /// </summary>
    private const string ProductInfoCommand = "PINFO";
    private const string ProductInfoResponse = "PINFOOK";
    private const int ProductInfoLineCount = 1;

    /// <summary>
    /// Reports queued by ReportHandler in arrival order and taken from the front by GetReport and
    /// RequestReport.
    /// </summary>
    private readonly List<Report> receivedReports = new();
    /// <summary>
    /// Holds any text after the last carriage return until a later chunk completes the line.
    /// </summary>
    private string bufferedCharacters = "";

    /// <summary>
    /// The lines of the response being assembled; the matching response line is always element 0
    /// and follow-up lines come after it.
    /// </summary>
    private readonly List<string> m_PendingCommandLines = new();
    /// <summary>
    /// Number of follow-up lines still expected; while it is non-zero, ProcessLine treats incoming
    /// lines as data, not as new responses.
    /// </summary>
    private int m_CommandLinesLeft;
    private Action<SerialDevice, IList<string>> m_CommandHandlerFunction = (device, lines) => { };

    /// <summary>
    /// Null until ProductInfoHandler accepts a reply, and reset to null when it rejects one, so the
    /// HasProductInfo wait only succeeds on a valid reply.
    /// </summary>
    private ProductInfo? m_pInfo;
    private bool HasProductInfo() => m_pInfo != null;

    /// <summary>
    /// GetIntArrayFromVersionString only parses firmware strings that contain this prefix.
    /// </summary>
    private const string FirmwareVersionPrefix = "Version ";

    /// <summary>
    /// The board version reply reuses the command text as its prefix; the handler parses what
    /// follows it, so "BV3" gives 3.
    /// </summary>
    private const string BoardVersionCommand = "BV";
    private const string BoardVersionResponse = "BV";
    private const int BoardVersionLineCount = 0;

    /// <summary>
    /// Cached board version; GetBoardVersion only sends the command while this is null.
    /// </summary>
    private int? m_BoardVersion_;

    /// <summary>
    /// Remote on and off share one response, so m_PendingRemote tells the handler which state the
    /// reply confirms.
    /// </summary>
    private const string RemoteOnCommand = "REMOTE1";
    private const string RemoteOffCommand = "REMOTE0";
    private const string RemoteResponse = "REMOTEOK";
    private const int RemoteLineCount = 0;

    private const string MacroCommand = "MACRO";
    private const string MacroResponse = "AMACRO";
    private const int MacroLineCount = 0;

    private const string RealtimeCommand = "REALTIME";
    private const string RealtimeResponse = "AREALTIME";
    private const int RealtimeLineCount = 0;

    private const string MacroStopCommand = "MSTOP";
    private const string MacroStopResponse = "MSTOPOK";
    private const int MacroStopLineCount = 0;

    private const string N95OnCommand = "H1";
    private const string N95OnResponse = "H1OK";
    private const int N95OnLineCount = 0;
    
    private const string N95OffCommand = "H0";
    private const string N95OffResponse = "H0OK";
    private const int N95OffLineCount = 0;
    
    /// <summary>
    /// Written before a remote command is sent; the REMOTEOK handler copies it into m_RemoteOn.
    /// </summary>
    private bool m_PendingRemote;
    private bool m_RemoteOn;
    private bool m_N95On;
     
    /// <summary>
    /// Non-null while a macro or realtime run is active. Macro and realtime replies set it; an
    /// MSTOPOK reply or a report in state "F" clears it. StartAction refuses to start while it is
    /// set.
    /// </summary>
    private int? m_ManagementNumber;

    /// <summary>
    /// Set when a write to the handler throws; from then on SendCommand returns false without
    /// writing and LostConnection returns true. No code in this class clears it.
    /// </summary>
    private bool m_Errored;

    private const string ReportCommand = "REPORT";
    private const string ReportResponse = "AREPORT";
    private const int ReportLineCount = 0;

    private const string ValveCommand = "VALVE";
    private const string ValveResponse = "VALVEOK";
    private const int ValveLineCount = 0;

    /// <summary>
    /// The F reply carries one follow-up line of density, sample count and error flag separated by
    /// semicolons.
    /// </summary>
    private const string FCommand = "F";
    private const string FResponse = "AF";
    private const int FLineCount = 1;
  
    /// <summary>
    /// The database list reply carries one follow-up line of entries separated by '|', each in the
    /// form prefix:filename:size.
    /// </summary>
    private const string ListDBsCommand = "LISTDBS";
    private const string ListDBsResponse = "LISTDBSOK";
    private const int ListDBsLineCount = 1;
    
    /// <summary>
    /// The READDB reply carries one follow-up line of Base64 data and a Base64 SHA-1 hash,
    /// separated by ';'.
    /// </summary>
    private const string ReadDBCommand = "READDB";
    private const string ReadDBResponse = "READDBOK";
    private const int ReadDBLineCount = 1;
    
    private const string ReadDBDoneCommand = "DONEREADDB";
    private const string ReadDBDoneResponse = "DONEREADDBOK";
    private const int ReadDBDoneLineCount = 1;

    /// <summary>
    /// The WRITEDB reply carries one follow-up line echoing the start offset of the packet that was
    /// written.
    /// </summary>
    private const string WriteDBCommand = "WRITEDB";
    private const string WriteDBResponse = "WRITEDBOK";
    private const int WriteDBLineCount = 1;
    
    private const string WriteDBDoneCommand = "DONEWRITEDB";
    private const string WriteDBDoneResponse = "DONEWRITEDBOK";
    private const int WriteDBDoneLineCount = 1;

    private const string PrefixStorageSD = "SD";
    private const string PrefixStorageUSB = "USB";
    
    public SerialDevice(ISerialHandler handler)
    {
        m_Handler = handler;
        // Subscribing here means replies are parsed as soon as data arrives, with no need to wait
        // for Connect.
        m_Handler.OnSerialDataReceived += SerialDataReceived;
    }

    public override async Task Connect()
    {
        await m_Handler.Connect();
    }

    public override async Task Disconnect()
    {
        await m_Handler.Disconnect();
    }

    /// <summary>
    /// Reports only the write-failure flag set in SendCommand; read timeouts do not count as a lost
    /// connection.
    /// </summary>
    public override bool LostConnection()
    {
        return m_Errored;
    }

    /// <summary>
    /// Assembles each response from its first line plus LineCount follow-up lines, then hands the
    /// whole list to the handler chosen by the first line.
    /// </summary>
    private void ProcessLine(string line)
    {
        logger.Information("Received from device: " + line);

        // While follow-up lines are expected, a line is stored as data even if it happens to start
        // with a known response prefix.
        if (m_CommandLinesLeft != 0)
        {
            m_PendingCommandLines.Add(line);
            m_CommandLinesLeft--;
        }
        else
        {
            try
            {
                // The first entry in table order whose Response is a prefix of the line wins.
                // First throws InvalidOperationException when nothing matches, and the catch below
                // drops the line.
                var possibleHandler = CommandHandlers.First(handler => line.StartsWith(handler.Response));

                // A new response replaces any partly collected one; its own line becomes element
                // 0, so follow-up data starts at index 1.
                m_CommandLinesLeft = possibleHandler.LineCount;
                m_CommandHandlerFunction = possibleHandler.HandlerFunc;

                m_PendingCommandLines.Clear();
                m_PendingCommandLines.Add(line);
                Console.WriteLine("Found handler for " + possibleHandler.Response);
            }
            catch (InvalidOperationException)
            {
                Console.WriteLine("Got unexpected line: " + line);
                //ignore
            }
        }

        // Still waiting for follow-up lines, so the handler must not run yet.
        if (m_CommandLinesLeft != 0)
        {
            return;
        }

        // An unmatched line with nothing pending leaves the list empty, so no handler runs. With
        // LineCount 0 the handler runs on the same call; with LineCount 1 the first call stores
        // the line and the next call adds the data line and runs the handler with two lines.
        if (m_PendingCommandLines.Count > 0)
        {
            m_CommandHandlerFunction(this, m_PendingCommandLines);
            // The handler receives this list itself, not a copy, so it must not keep the reference
            // after it returns.
            m_PendingCommandLines.Clear();
        }  
    }

    /// <summary>
    /// Splits incoming chunks on carriage returns. For example, "BV3\r\nAMAC" processes "BV3" and
    /// buffers "\nAMAC"; a following "RO5\r" then yields "\nAMACRO5", which the trim turns into
    /// "AMACRO5".
    /// </summary>
    private void SerialDataReceived(string data)
    {
        var index = data.IndexOf('\r');
        while (index != -1)
        {
            var trimmed = (bufferedCharacters + data[..index]).Trim(new[] { '\r', '\n' });
            ProcessLine(trimmed);
            // The buffered prefix belongs only to the first complete line of this chunk.
            bufferedCharacters = "";
            
            data = data[(index + 1)..];
            index = data.IndexOf('\r');
        }
        
        // Whatever follows the last carriage return, possibly empty, waits for the next chunk.
        bufferedCharacters += data;
    }

    /// <summary>
    /// Polls the condition every checkPeriod milliseconds on the thread pool, racing it against a
    /// timeout delay; with the defaults that is about 40 checks over one second. It returns true
    /// only if the condition turns true first.
    /// </summary>
    public async Task<bool> WaitUntil(Func<bool> condition, string? curCommand, int checkPeriod = 25, int timeout = 1000)
    {
        var expired = false;
        var waitTask = Task.Run(async () =>
        {
            while (!expired && !condition())
            {
                await Task.Delay(checkPeriod);
            }
        });

        // WhenAny returns whichever task finishes first; if that is the delay, the wait timed out.
        if (waitTask != await Task.WhenAny(waitTask, Task.Delay(timeout)))
        {
            // Stops the polling loop at its next check so it does not keep running after the
            // caller has given up.
            expired = true;
            // Only a wait tied to a command records that command in CommandError; GetReport passes
            // null.
            if (curCommand != null)
            {
                CommandError = curCommand;
            }

            return false;
        }

        return true;
    }

    /// <summary>
    /// Writes one command with its carriage-return terminator. Unless asked not to, it clears
    /// CommandError first so an earlier timeout does not appear to belong to this command.
    /// </summary>
    private async Task<bool> SendCommand(string command, bool clearCommandError = true)
    {
        if (m_Errored)
        {
            return false;
        }

        if (clearCommandError)
        {
            CommandError = null;
        }

        logger.Debug("Writing " + command);
        Console.WriteLine("Writing " + command);

        try
        {
            await m_Handler.SendSerialData(command + "\r");
        }
        catch (Exception e)
        {
            logger.Debug("Exception writing to device: " + e.Message);
            // Any exception from the handler marks the device errored, and every later send then
            // fails at the check above.
            m_Errored = true;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Fetches product info once and caches it; when nothing is cached it makes up to three
    /// attempts of one second each, and returns null if all of them fail.
    /// </summary>
    protected override async Task<ProductInfo?> GetProductInfo()
    {
        if (m_pInfo == null)
        {
            var response = await DoCommandRetries(ProductInfoCommand, HasProductInfo, 3, true, 1000);
            if (!response)
            {
                logger.Warning("No valid response to product info command");
                Console.WriteLine("No valid response to product info command");
                return null;
            }
        }
        
        return m_pInfo;
    }
    
    /// <summary>
    /// Response dispatch table searched in order by ProcessLine. A shorter prefix placed before a
    /// longer one that starts with it would capture that response, so check the order when adding
    /// entries.
    /// </summary>
    private static readonly CommandHandler[] CommandHandlers = new CommandHandler[]
    {
        new()
        {
            Response = ProductInfoResponse,
            LineCount = ProductInfoLineCount,
            HandlerFunc = ProductInfoHandler,
        },

        new()
        {
            Response = BoardVersionResponse,
            LineCount = BoardVersionLineCount,
            HandlerFunc = BoardVersionHandler,
        },

        new()
        {
            Response = RemoteResponse,
            LineCount = RemoteLineCount,
            HandlerFunc = (d, lines) => d.m_RemoteOn = d.m_PendingRemote
        },
        
        new()
        {
            Response = N95OffResponse,
            LineCount = N95OffLineCount,
            HandlerFunc = (d, lines) => d.m_N95On = false
        },
        
        new()
        {
            Response = N95OnResponse,
            LineCount = N95OnLineCount,
            HandlerFunc = (d, lines) => d.m_N95On = true
        },
        
        new()
        {
            Response = MacroResponse,
            LineCount = MacroLineCount,
            HandlerFunc = MacroHandler
        },
        
        new()
        {
            Response = RealtimeResponse,
            LineCount = RealtimeLineCount,
            HandlerFunc = RealtimeHandler
        },

        new()
        {
            Response = ReportResponse,
            LineCount = ReportLineCount,
            HandlerFunc = ReportHandler
        },

        new()
        {
            Response = MacroStopResponse,
            LineCount = MacroStopLineCount,
            HandlerFunc = (d, lines) => d.m_ManagementNumber = null
        },

        new()
        {
            Response = ValveResponse,
            LineCount = ValveLineCount,
            HandlerFunc = (d, lines) => d.m_Valve = d.m_PendingValve
        },

        new()
        {
            Response = FResponse,
            LineCount = FLineCount,
            HandlerFunc = FHandler
        },

        new()
        {
            Response = ListDBsResponse,
            LineCount = ListDBsLineCount,
            HandlerFunc = ListDBsHandler
        },

        new()
        {
            Response = ReadDBResponse,
            LineCount = ReadDBLineCount,
            HandlerFunc = ReadDBHandler
        },
        
        new()
        {
            Response = ReadDBDoneResponse,
            LineCount = ReadDBDoneLineCount,
            HandlerFunc = ReadDBDoneHandler
        },
        
        new()
        {
            Response = WriteDBResponse,
            LineCount = WriteDBLineCount,
            HandlerFunc = WriteDBHandler
        },
        
        new()
        {
            Response = WriteDBDoneResponse,
            LineCount = WriteDBDoneLineCount,
            HandlerFunc = WriteDBDoneHandler
        },

        new()
        {
            Response = "ER",
            LineCount = 0,
            HandlerFunc = (d, lines) => Console.WriteLine("Got device error: " + lines[0])
        }
    };

    /// <summary>
    /// One dispatch entry: the response prefix, the count of follow-up lines to collect, and the
    /// handler that receives the device and the collected lines.
    /// </summary>
    private readonly struct CommandHandler
    {
        public string Response { get; init; }
        public int LineCount { get; init; }
        public Action<SerialDevice, IList<string>> HandlerFunc { get; init; }
    }

    /// <summary>
    /// Parses the number after the "BV" prefix. A bad value stores null, so the wait in
    /// GetBoardVersion stays unmet and the command is retried until it times out.
    /// </summary>
    private static void BoardVersionHandler(SerialDevice device, IList<string> lines)
    {
        var resp = lines[0][BoardVersionResponse.Length..];
        if (int.TryParse(resp, out var boardID))
        {
            logger.Debug($"BoardVersion: {boardID}");
            Console.WriteLine($"BoardVersion: {boardID}");
            device.m_BoardVersion_ = boardID;
        }
        else
        {
            logger.Warning($"Invalid board version");
            Console.WriteLine($"Invalid board version");
            device.m_BoardVersion_ = null;
        }
    }

    /// <summary>
    /// Retries the board version command up to three times, with one second per attempt, while no
    /// version is cached.
    /// </summary>
    protected override async Task<int?> GetBoardVersion()
    {
        if (m_BoardVersion_ == null)
        {
            var response = await DoCommandRetries(BoardVersionCommand, () => m_BoardVersion_ != null, 3, true, 1000);
            if (!response)
            {
                logger.Warning("No valid response to board version command");
                Console.WriteLine("No valid response to board version command");
                return null;
            }
        }

        return m_BoardVersion_;
    }

    /// <summary>
    /// Reads the follow-up line, which must split into exactly three comma-separated non-blank
    /// fields: model, firmware and serial. Anything else leaves m_pInfo null.
    /// </summary>
    private static void ProductInfoHandler(SerialDevice device, IList<string> lines)
    {
        var productInfoFields = lines[1].Split(',');
        if (productInfoFields.Length != 3)
        {
            logger.Warning("Invalid product info string \"{response}\"", lines[1]);
            Console.WriteLine($"Invalid product info string \"{lines[1]}\"");
            device.m_pInfo = null;
            return;
        }

        var model = productInfoFields[0];
        var firmware = productInfoFields[1];
        var serial = productInfoFields[2];

        logger.Information("Model: {modelNumber} Firmware: {firmwareVersion} Serial: {serialNumber}", model, firmware, serial);
        Console.WriteLine($"Model: {model} Firmware: {firmware} Serial: {serial}");

        if (String.IsNullOrWhiteSpace(model) || String.IsNullOrWhiteSpace(firmware) || String.IsNullOrWhiteSpace(serial))
        {
            device.m_pInfo = null;
            Console.WriteLine("One of these is null or white space, that's an invalid response");
            return;
        }

        device.m_pInfo = new ProductInfo
        {
            ModelNumber = model,
            FirmwareVersion = firmware,
            SerialNumber = serial
        };
    }

    protected override DeviceConnectionType GetConnectionType()
    {
        return m_Handler.ConnectionType();
    }

    /// <summary>
    /// Sends once and then waits for the condition; a failed send returns false at once without
    /// waiting, and a timeout records the command in CommandError.
    /// </summary>
    private async Task<bool> DoCommand(string command, Func<bool> condition, bool clearCommandError, int timeoutMillis = 1000)
    {
        var res = await SendCommand(command, clearCommandError);
        if (!res)
        {
            return false;
        }

        return await WaitUntil(condition, curCommand: command, timeout: timeoutMillis);
    }

    /// <summary>
    /// Resends the command on each failed attempt and waits the full timeout each time, so three
    /// retries at 1000 ms can take about three seconds. A retries value of zero makes no attempt
    /// and returns false.
    /// </summary>
    private async Task<bool> DoCommandRetries(string command, Func<bool> condition, int retries, bool clearCommandError = true, int timeoutMillis = 1000)
    {
        for (var i = 0; i < retries; i++)
        {
            if (await DoCommand(command, condition, clearCommandError, timeoutMillis))
            {
                return true;
            }
        }

        logger.Error("Error in Command: {command}, Retries: {retries}", command, retries.ToString());

        return false;
    }
    
    /// <summary>
    /// Returns at once if remote is already on; otherwise it sends once without retries and waits
    /// up to the default second for the REMOTEOK handler to turn m_RemoteOn on.
    /// </summary>
    public override async Task<bool> EnableRemote(bool clearCommandError)
    {
        if (m_RemoteOn)
        {
            return true;
        }

        m_PendingRemote = true;
        var res = await SendCommand(RemoteOnCommand, clearCommandError);
        if (!res)
        {
            return false;
        }

        return await WaitUntil(() => m_RemoteOn, curCommand: RemoteOnCommand);
    }
    
    /// <summary>
    /// Mirror of EnableRemote: it sends REMOTE0 only when remote is on, and succeeds when the reply
    /// turns m_RemoteOn off.
    /// </summary>
    public override async Task<bool> DisableRemote(bool clearCommandError)
    {
        if (!m_RemoteOn)
        {
            return true;
        }

        m_PendingRemote = false;
        var res = await SendCommand(RemoteOffCommand, clearCommandError);
        if (!res)
        {
            return false;
        }

        return await WaitUntil(() => !m_RemoteOn, curCommand: RemoteOffCommand);
    }

    /// <summary>
    /// Starts a macro or realtime run. Only one may be active at a time, and success means a reply
    /// handler stored a management number within the default timeout.
    /// </summary>
    private async Task<bool> StartAction(string commandString, string expectedResponse)
    {
        if (m_ManagementNumber != null)
        {
            logger.Error("Attempted to start macro {commandString} while one was running", commandString);
            Console.WriteLine($"Attempted to start macro {commandString} while one was running");
            return false;
        }
        
        logger.Information("Starting macro with command string {commandString}", commandString);
        Console.WriteLine($"Starting macro with command string \"{commandString}\"");
        
        var res = await SendCommand(commandString);
        if (!res)
        {
            return false;
        }

        return await WaitUntil(() => m_ManagementNumber != null, curCommand: commandString);
    }
    
    public override async Task<bool> StartRealtime(int ambientPurgeSeconds, int ambientSampleSeconds, int maskPurgeSeconds,
        int realtimeIntervalMsec, bool? n95Mode)
    {
        // For example, StartRealtime(5, 10, 3, 500, true) sends "REALTIME 5,10,3,500,True". A
        // space follows the command here, and the bool is formatted with its default text.
        var command = $"{RealtimeCommand} {ambientPurgeSeconds},{ambientSampleSeconds},{maskPurgeSeconds},{realtimeIntervalMsec}";
        if (n95Mode != null)
        {
            command += $",{n95Mode.Value}";
        }

        return await StartAction(command, RealtimeResponse);
    }
    
    /// <summary>
    /// Builds one MACRO command holding all exercises plus a closing ambient stage. Two exercises
    /// with ambient purge 4, sample 5, mask purge 11 and mask samples 30 and 40 give
    /// "MACRO3,Name1,4,5,11,30,Name2,4,5,11,40,Ambient Purge/Sample,4,5,0,0", with the names
    /// title-cased using en-US rules.
    /// </summary>
    public override async Task<bool> StartMacro(ProtocolModel protocol)
    {
        var culture = new CultureInfo("en-US", false);
        var title = culture.TextInfo;

        var isIndividualAlgorithm = protocol.Algorithm == ProtocolAlgorithm.Individual;

        var totalExerciseCount = protocol.Exercises.Count;
        totalExerciseCount++; //one more for ambient
        
        var command = $"{MacroCommand}{totalExerciseCount},";
        for (var i = 0; i < protocol.Exercises.Count; i++)
        {
            var ex = protocol.Exercises[i];
            int ambientPurge = protocol.AmbientPurge;
            int ambientSample = protocol.AmbientSample;
            int maskPurge = protocol.MaskPurge;
            int maskSample = ex.MaskSample;
            
            // Under the Individual algorithm only the first exercise keeps its purge and ambient
            // times; later ones send zeros and keep only their mask sample time.
            if (isIndividualAlgorithm && i != 0)
            {
                ambientPurge = 0;
                ambientSample = 0;
                maskPurge = 0;
            }
            command += $"{title.ToTitleCase(ex.Name)},{ambientPurge},{ambientSample},{maskPurge},{maskSample},";
        }

        command += $"Ambient Purge/Sample,{protocol.AmbientPurge},{protocol.AmbientSample},{0},{0},";
        // Removes the trailing comma left by the final stage.
        command = command.TrimEnd(',');

        return await StartAction(command, MacroResponse);
    }

    /// <summary>
    /// Sends a single-stage macro, so the count after MACRO is always 1.
    /// </summary>
    public override async Task<bool> StartMacro(string statusMessage, int ambientPurge, int ambientSample, int maskPurge, int maskSample)
    {
        var command = "MACRO1,";
        command += $"{statusMessage},{ambientPurge},{ambientSample},{maskPurge},{maskSample}";
        
        return await StartAction(command, MacroResponse);
    }

    /// <summary>
    /// Unlike the protocol overload, this adds no ambient stage and uses the list size as the
    /// count; an empty list sends "MACRO0".
    /// </summary>
    public override async Task<bool> StartMacro(List<MacroExercise> exercises)
    {
        var total = $"{MacroCommand}{exercises.Count},";
        foreach (var exercise in exercises)
        {
            total += $"{exercise.statusMessage},{exercise.ambientPurge},{exercise.ambientSample},{exercise.maskPurge},{exercise.maskSample},";
        }
        total = total.TrimEnd(',');

        return await StartAction(total, MacroResponse);
    }

    public override void ClearReportBuffer()
    {
        receivedReports.Clear();
    }

    /// <summary>
    /// Takes the oldest queued report, waiting up to the timeout if the queue is empty; on timeout
    /// it returns null and leaves CommandError alone.
    /// </summary>
    private async Task<Report?> GetReport(int timeoutMillis = 1000)
    {
        if (receivedReports.Count == 0)
        {
            var waitResult = await WaitUntil(() => receivedReports.Count != 0, curCommand: null, timeout: timeoutMillis);
            if (!waitResult)
            {
                return null;
            }
        }

        var next = receivedReports[0];
        receivedReports.RemoveAt(0);
        return next;
    }

    /// <summary>
    /// Requires an active run. A report already queued is returned without contacting the device;
    /// otherwise it sends REPORT followed by the management number, for example "REPORT7", making
    /// up to three attempts of three seconds each.
    /// </summary>
    public override async Task<Report?> RequestReport()
    {
        if (m_ManagementNumber == null)
        {
            logger.Error("Attempted to read report while no macro was running");
            Console.WriteLine("Attempted to read report while no macro was running");
            return null;
        }
        
        //if by some chance there's a report there, return it
        if (receivedReports.Count != 0)
        {
            var next = receivedReports[0];
            receivedReports.RemoveAt(0);
            return next;
        }

        var command = $"{ReportCommand}{m_ManagementNumber}";

        // The retry result is not used; the queue alone decides the return value, so a report that
        // arrives late still counts.
        await DoCommandRetries(command, () => receivedReports.Count != 0, 3, timeoutMillis: 3000);
        
        if (receivedReports.Count != 0)
        {
            var next = receivedReports[0];
            receivedReports.RemoveAt(0);
            return next;
        }

        return null;
    }
    
    public override async Task<Report?> ReadReport()
    {
        return await GetReport();
    }

    /// <summary>
    /// Succeeds at once when no run is active; otherwise it sends MSTOP with the management number
    /// and waits until a reply clears that number. A report in state "F" also satisfies the wait.
    /// </summary>
    public override async Task<bool> StopAction(bool clearCommandError)
    {
        if (m_ManagementNumber == null)
        {
            return true;
        }
        
        var command = $"{MacroStopCommand}{m_ManagementNumber}";

        return await DoCommandRetries(command, () => m_ManagementNumber == null, 3, clearCommandError);
    }

    /// <summary>
    /// Skips sending when the cached N95 state is already on; otherwise it makes up to three
    /// attempts and succeeds when H1OK sets the flag.
    /// </summary>
    public override async Task<bool> StartN95(bool clearCommandError)
    {
        if (m_N95On)
        {
            return true;
        }
        
        Console.WriteLine("Starting N95 mode: " + GetInfo().SerialNumber);
        return await DoCommandRetries(N95OnCommand, () => m_N95On, 3, clearCommandError);
    }

    /// <summary>
    /// Skips sending when the cached N95 state is already off, and succeeds once H0OK clears the
    /// flag.
    /// </summary>
    public override async Task<bool> StopN95(bool clearCommandError)
    {
        if (!m_N95On)
        {
            return true;
        }
        
        Console.WriteLine("Starting N95 mode: " + GetInfo().SerialNumber);
        return await DoCommandRetries(N95OffCommand, () => !m_N95On, 3, clearCommandError);
    }

    /// <summary>
    /// Skips sending when the cached valve already matches. The command carries the enum's integer
    /// value, so a valve with value 2 sends "VALVE2", and the VALVEOK handler copies m_PendingValve
    /// into m_Valve.
    /// </summary>
    public override async Task<bool> SetValve(DeviceValve valve)
    {
        if (m_Valve == valve)
        {
            return true;
        }
        
        Console.WriteLine($"Setting valve to {valve}");

        m_PendingValve = valve;
        return await DoCommandRetries(ValveCommand + (int)valve, () => m_Valve == valve, 3);
    }

    /// <summary>
    /// Parses the management number after the AMACRO prefix, so "AMACRO12" gives 12. It also clears
    /// the cached valve, so the next SetValve always sends a command.
    /// </summary>
    private static void MacroHandler(SerialDevice device, IList<string> lines)
    {
        var parseResult = int.TryParse(lines[0][MacroResponse.Length..], out var man);
        device.m_Valve = null;

        if (!parseResult)
        {
            logger.Warning("Invalid management number in response: {response}", lines[0]);
            Console.WriteLine("Invalid management number in response: " + lines[0]);
            device.m_ManagementNumber = null;
        }

        logger.Information("Started macro with management number {managementNumber}", man);
        Console.WriteLine($"Started macro with management number {man}");
        device.m_ManagementNumber = man;
    }

    /// <summary>
    /// Same as MacroHandler but for the AREALTIME prefix.
    /// </summary>
    private static void RealtimeHandler(SerialDevice device, IList<string> lines)
    {
        var parseResult = int.TryParse(lines[0][RealtimeResponse.Length..], out var man);
        device.m_Valve = null;

        if (!parseResult)
        {
            logger.Warning("Invalid management number in response: {response}", lines[0]);
            Console.WriteLine("Invalid management number in response: " + lines[0]);
            device.m_ManagementNumber = null;
        }

        logger.Information("Started macro with management number {managementNumber}", man);
        Console.WriteLine($"Started macro with management number {man}");
        device.m_ManagementNumber = man;
    }

    /// <summary>
    /// Parses the whole response line as a report and drops lines that Report.FromString rejects. A
    /// report in state "F" ends the active run and is still queued.
    /// </summary>
    private static void ReportHandler(SerialDevice device, IList<string> lines)
    {
        logger.Debug("Received report: {line} in Serial Port {serialPort}", lines[0], device.m_Handler.Name());
        Console.WriteLine("Received report: " + lines[0] + " in Serial Port " + device.m_Handler.Name());

        var report = Report.FromString(lines[0]);
        if (report == null)
        {
            logger.Error("Invalid report: {report}", lines[0]);
            Console.WriteLine("Invalid report: " + lines[0]);
            return;
        }

        if (report.State == "F")
        {
            device.m_ManagementNumber = null;
        }
        device.receivedReports.Add(report);
    }

    /// <summary>
    /// Clears the last F data and CommandError first so that no stale result can satisfy the wait.
    /// It makes one attempt and returns m_FData, which stays null unless the handler stored a valid
    /// reply.
    /// </summary>
    public override async Task<FData?> GetFData()
    {
        CommandError = null;
        m_FData = null;

        var res = await SendCommand(FCommand);
        if (!res)
        {
            return null;
        }

        var waitResult = await WaitUntil(() => m_FData != null, curCommand: FCommand);
        if (!waitResult)
        {
            logger.Warning("No response for F command");
            Console.WriteLine($"No response for F command");
        }

        return m_FData;
    }

    /// <summary>
    /// Cached valve position, null after any macro or realtime start; m_PendingValve holds the
    /// value a VALVEOK reply will confirm.
    /// </summary>
    private DeviceValve? m_Valve;
    private DeviceValve? m_PendingValve;

    private FData? m_FData;
    private bool HasFData() => m_FData != null;
    
    /// <summary>
    /// Replaced wholesale by ListDBsHandler; GetDBList clears it before asking so that only a fresh
    /// reply ends the wait.
    /// </summary>
    private List<DBInfo> m_Databases = new();
    private bool HasDatabases() => m_Databases.Count != 0;
    
    /// <summary>
    /// Expects "density;count;flag" on the follow-up line. For example, "1,234.5;12;0" gives
    /// density 1234.5, because thousands separators are allowed with invariant culture, plus count
    /// 12 and flag "0". Any check that fails stores null.
    /// </summary>
    private static void FHandler(SerialDevice device, IList<string> lines)
    {
        var splitStrings = lines[1].Split(';');
        if (splitStrings.Length != 3)
        {
            logger.Warning("Invalid response for FCommand: {FCommand}", FCommand);
            Console.WriteLine("Invalid response");
            device.m_FData = null;
            return;
        }
        if (!double.TryParse(splitStrings[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var density))
        {
            logger.Warning("Invalid response for FCommand: {FCommand}", FCommand);
            Console.WriteLine("Invalid response");
            device.m_FData = null;
            return;
        }
        
        if (!int.TryParse(splitStrings[1], out var sampleCount))
        {
            logger.Warning("Invalid response for FCommand: {FCommand}", FCommand);
            Console.WriteLine("Invalid response");
            device.m_FData = null;
            return;
        }

        var errorFlag = splitStrings[2];

        device.m_FData = new FData
        {
            Density = density,
            SampleCount = sampleCount,
            ErrorFlag = errorFlag
        };
    }

    /// <summary>
    /// For example, "SD:a.db:100|USB:b.db:20|" yields two entries; the empty piece after the
    /// trailing '|' is skipped. Each entry is tagged with the connected device's serial number.
    /// </summary>
    private static void ListDBsHandler(SerialDevice device, IList<string> lines)
    {
        var dbs = new List<DBInfo>();
        var dbInfoStrings = lines[1].Split('|');
        foreach (var dbInfoString in dbInfoStrings)
        {
            if (string.IsNullOrEmpty(dbInfoString))
                continue;
            var dbString = dbInfoString.Split(":");
            var db = new DBInfo
            {
                DeviceSerial = device.GetInfo().SerialNumber, 
                StoragePrefix = dbString[0], 
                FileName = dbString[1], 
                Size = int.Parse(dbString[2])
            };
            dbs.Add(db);
        }
        
        device.m_Databases = dbs;
    }

    /// <summary>
    /// Waits for a non-empty list, so a reply that lists no databases looks the same as no reply,
    /// and both return null after the timeout.
    /// </summary>
    public override async Task<List<DBInfo>?> GetDBList()
    {
        CommandError = null;
        m_Databases.Clear();
        if (!await SendCommand(ListDBsCommand))
        {
            return null;
        }
        var waitResult = await WaitUntil(() => m_Databases.Count != 0, curCommand: ListDBsCommand);
        if (!waitResult)
        {
            Console.WriteLine("No response");
            return null;
        }

        return m_Databases;
    }

    /// <summary>
    /// Per-transfer reply fields. Each request method resets its own field to null before sending,
    /// so only a reply to that request can satisfy its wait.
    /// </summary>
    private byte[]? m_CurrentDBData;
    private string? m_ReadDBConfirmation = null;
    private int? m_WriteDBPacketStart = null;
    private string? m_WriteDBConfirmation = null;
    
    /// <summary>
    /// Decodes the Base64 data and its Base64 SHA-1 hash, and stores the bytes only when the hash
    /// of the decoded data matches.
    /// </summary>
    private static void ReadDBHandler(SerialDevice device, IList<string> lines)
    {
        var result = lines[1].Split(";");
        var b64Str = result[0];
        var b64StrChecksum = result[1];
        if (b64Str == null || b64StrChecksum == null)
        {
            Console.WriteLine("Invalid response");
            device.m_CurrentDBData = null;
        }
        
        var b64Bytes = Convert.FromBase64String(b64Str);
        var checkBytes = Convert.FromBase64String(b64StrChecksum);
        var checkSum = SHA1.HashData(b64Bytes);
        if (!checkBytes.SequenceEqual(checkSum))
        {
            Console.WriteLine("Invalid response. Checksums don't match");
            device.m_CurrentDBData = null;
            return;
        }

        device.m_CurrentDBData = b64Bytes;
    }

    /// <summary>
    /// Stores the confirmation line, or null if it is blank; ReadDBDone's caller accepts it only if
    /// it equals storage prefix plus filename.
    /// </summary>
    private static void ReadDBDoneHandler(SerialDevice device, IList<string> lines)
    {
        var confirmation = lines[1];
        if (string.IsNullOrWhiteSpace(confirmation))
        {
            device.m_ReadDBConfirmation = null;
            return;
        }

        device.m_ReadDBConfirmation = confirmation;
    }

    /// <summary>
    /// A missing or non-numeric offset stores null, so WriteDBDataPacket's wait is not satisfied
    /// and the command is retried.
    /// </summary>
    private static void WriteDBHandler(SerialDevice device, IList<string> lines)
    {
        var startString = lines[1];
        int? packetStart = null;
        if (startString != null && int.TryParse(startString, out var parsedStart))
        {
            packetStart = parsedStart;
        }

        device.m_WriteDBPacketStart = packetStart;
    }

    private static void WriteDBDoneHandler(SerialDevice device, IList<string> lines)
    {
        var confirmation = lines[1];
        if (string.IsNullOrWhiteSpace(confirmation))
        {
            device.m_WriteDBConfirmation = null;
            return;
        }

        device.m_WriteDBConfirmation = confirmation;
    }
    
    /// <summary>
    /// Reads the file in 4096-byte packets. When the firmware supports compression, the device must
    /// confirm with prefix plus filename, for example "SDdata.db", before the bytes are inflated;
    /// otherwise the data is discarded. The same DBInfo is returned, with Data set as UTF-8 text
    /// only on success.
    /// </summary>
    public override async Task<DBInfo> ReadDB(DBInfo db)
    {
        var packetSize = 4096;
        var maxRetry = 3;
        var isSupportedReadDBCompression = IsSupportedReadDBCompression();
        var dbData = await ReadDBData(db, packetSize, maxRetry);
        if (dbData != null && isSupportedReadDBCompression)
        {
            var responseString = await ReadDBDone(db.StoragePrefix, db.FileName, dbData.Length, maxRetry);
            
            if (responseString != null && responseString == db.StoragePrefix + db.FileName)
            {
                Console.WriteLine($"Compressed bytes length is: {dbData.Length}");
                dbData = DecompressBytes(dbData);
                Console.WriteLine($"Uncompressed bytes length is: {dbData?.Length}");
            }
            else
            {
                dbData = null;
            }
        }
        if(dbData != null)
            db.Data = System.Text.Encoding.UTF8.GetString(dbData);
        return db;
    }

    /// <summary>
    /// Requests size / packetSize + 1 packets; a size of 10000 at 4096 requests three, at offsets
    /// 0, 4096 and 8192. Each packet gets up to maxRetry + 1 outer attempts, and each of those
    /// retries internally up to maxRetry times, so maxRetry 3 can mean up to 12 sends.
    /// </summary>
    private async Task<byte[]?> ReadDBData(DBInfo db, int packetSize = 256, int maxRetry = 0)
    {
        var dbData = Array.Empty<byte>();
        var totalSize = db.Size;
        var packetCount = totalSize / packetSize + 1;
        for (var i = 0; i < packetCount; i++)
        {
            var start = i * packetSize;
            var end = start + packetSize;
            byte[]? packetData = null;
            
            var retryCount = 0;
            while (retryCount <= maxRetry)
            {
                packetData = await ReadDBDataPacket(db.StoragePrefix, db.FileName, start, end, maxRetry);
                if (packetData == null)
                {
                    if (retryCount < maxRetry)
                    {
                        Console.WriteLine($"Null packet {i} of {packetCount}, at {retryCount} retries. Trying again");
                        retryCount += 1;
                    }
                    else
                    {
                        Console.WriteLine($"Failed to read packet {i} of {packetCount} after {maxRetry} retries. Quitting and returning empty.");
                        return null;
                    }
                }
                else
                {
                    break;
                }
            }
            if (packetData == null)
            {
                break;
            }
            // Appends by copying the whole buffer for each packet.
            dbData = dbData.Concat(packetData).ToArray();
            // A packet shorter than packetSize is taken as the end of the file, and no further
            // packets are requested.
            if (packetData.Length < packetSize)
                break;
        }
        return dbData;
    }

    /// <summary>
    /// Sends READDB followed by prefix, filename, start and end separated by ';', for example
    /// "READDBSD;data.db;0;4096", and returns the verified bytes stored by ReadDBHandler.
    /// </summary>
    private async Task<byte[]?> ReadDBDataPacket(string storagePrefix, string filename, int start, int end, int maxRetries)
    {
        var parsedCommand = $"{ReadDBCommand}{storagePrefix};{filename};{start};{end}";
        m_CurrentDBData = null;
        var doCommandResult = await DoCommandRetries(parsedCommand, () => m_CurrentDBData != null, maxRetries);
        if (!doCommandResult)
        {
            Console.WriteLine("No response");
            return null;
        }
        return m_CurrentDBData;
    }

    /// <summary>
    /// Reports the total number of bytes received and returns the device's confirmation line, or
    /// null if none arrives.
    /// </summary>
    private async Task<string?> ReadDBDone(string storagePrefix, string filename, int finalLength, int maxRetries)
    {
        var parsedCommand = $"{ReadDBDoneCommand}{storagePrefix};{filename};{finalLength}";
        m_ReadDBConfirmation = null;
        var doCommandResult = await DoCommandRetries(parsedCommand, () => m_ReadDBConfirmation != null, maxRetries);
        if (!doCommandResult)
        {
            Console.WriteLine("No response");
            return null;
        }
        return m_ReadDBConfirmation;
    }

    /// <summary>
    /// Deflate-compresses the content and sends it in 1024-byte packets with three retries; a
    /// compression failure returns false before any command is sent.
    /// </summary>
    public override async Task<bool> WriteDB(string filename, byte[] mfdbContent)
    {
        var storagePrefix = PrefixStorageSD;  //Always SD for now
        var packetSize = 1024;
        var maxRetries = 3;

        var compressedBytes = CompressBytes(mfdbContent);
        if (compressedBytes == null)
        {
            return false;
        }
        return await WriteDBData(storagePrefix, filename, compressedBytes, packetSize, maxRetries);
    }

    /// <summary>
    /// Sends len / packetSize + 1 packets. For 2048 bytes at 1024 that is three, and the third is
    /// empty because Skip and Take run past the end. It stops at the first failed packet, then asks
    /// the device to confirm the total length.
    /// </summary>
    private async Task<bool> WriteDBData(string storagePrefix, string filename, byte[] data, int packetSize = 256, int maxRetries = 0)
    {
        var totalDataLength = data.Length;
        var packetCount = (totalDataLength / packetSize) + 1;
        for (var i = 0; i < packetCount; i++)
        {
            var start = i * packetSize;
            var packetData = data.Skip(start).Take(packetSize).ToArray();
            var writePacketResult = await WriteDBDataPacket(storagePrefix, filename, start, packetData, maxRetries);
            if (!writePacketResult)
            {
                return false;
            }
        }
        var writeDoneResult = await WriteDBDone(storagePrefix, filename, data.Length, maxRetries);
        // Success requires the device to echo storage prefix plus filename, for example
        // "SDdata.db".
        if (writeDoneResult == null || writeDoneResult != storagePrefix + filename)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Sends the Base64 packet with a Base64 SHA-1 of its raw bytes. It succeeds only if the device
    /// echoes this packet's start offset, so a different echoed offset fails even though the wait
    /// itself succeeded.
    /// </summary>
    private async Task<bool> WriteDBDataPacket(string storagePrefix, string filename, int start, byte[] packet,  int maxRetries)
    {
        var checksum = SHA1.HashData(packet);
        var checksumString = Convert.ToBase64String(checksum);
        var packetString = Convert.ToBase64String(packet);

        m_WriteDBPacketStart = null;

        var parsedCommand = $"{WriteDBCommand}{storagePrefix};{filename};{start};{packetString};{checksumString}";
        var doCommandResult = await DoCommandRetries(parsedCommand, () => m_WriteDBPacketStart != null, maxRetries);
        if (!doCommandResult)
        {
            Console.WriteLine("No response");
            return false;
        }

        return m_WriteDBPacketStart == start;
    }

    /// <summary>
    /// Returns the confirmation line from DONEWRITEDB, or null if no non-blank line arrives after
    /// all retries.
    /// </summary>
    private async Task<string?> WriteDBDone(string storagePrefix, string filename, int length, int maxRetries)
    {
        var parsedCommand = $"{WriteDBDoneCommand}{storagePrefix};{filename};{length}";
        m_WriteDBConfirmation = null;
        var doCommandResult = await DoCommandRetries(parsedCommand, () => m_WriteDBConfirmation != null, maxRetries);
        if (!doCommandResult)
        {
            Console.WriteLine("No response");
            return null;
        }
        return m_WriteDBConfirmation;
    }

    /// <summary>
    /// Firmware with major version below 2, exactly 2.0.0, or a version string that cannot be
    /// parsed is treated as unsupported; 2.0.1, 2.1.0 or 3.0.0 are supported.
    /// </summary>
    public override bool IsSupportedReadDBCompression()
    {
        var version = GetIntArrayFromVersionString(GetInfo().FirmwareVersion);
        if (version != null)
        {
            if (version[0] < 2) // firmware is older than 2.xx.xx
            {
                return false;
            }

            if (version.SequenceEqual(new[] { 2, 0, 0 })) // firmware is 2.0.0
            {
                return false;
            }
            
            // firmware is 2.0.1 or newer
            return true;
        }
        // version is null
        return false;
    }

    /// <summary>
    /// Uses the same version rule as read compression: any parsed version except 2.0.0 with major
    /// version 2 or above.
    /// </summary>
    public override bool IsSupportedWriteDB()
    {
        var version = GetIntArrayFromVersionString(GetInfo().FirmwareVersion);
        if (version != null)
        {
            if (version[0] < 2) // firmware is older than 2.xx.xx
            {
                return false;
            }

            if (version.SequenceEqual(new[] { 2, 0, 0 })) // firmware is 2.0.0
            {
                return false;
            }
            
            // firmware is 2.0.1 or newer
            return true;
        }
        // version is null
        return false;
    }
    
    /// <summary>
    /// Requires the prefix somewhere in the string but drops the first prefix-length characters,
    /// then expects exactly three integer parts. "Version 2.0.1" gives [2, 0, 1], while "Version
    /// 2.1" or "Version 2.x.1" give null.
    /// </summary>
    private static int[]? GetIntArrayFromVersionString(string? versionString)
    {
        int[]? resultNums = null;
        if (!String.IsNullOrWhiteSpace(versionString) && versionString.Contains(SerialDevice.FirmwareVersionPrefix))
        {
            
            var dotNums = versionString[SerialDevice.FirmwareVersionPrefix.Length..];
            string[] dotChunks = dotNums.Split('.');
            if (dotChunks.Length == 3)
            {
                int[] workingArray = new int[3];
                for (int i = 0; i < 3; i++)
                {
                    int result;
                    if (Int32.TryParse(dotChunks[i], out result))
                    {
                        workingArray[i] = result;
                    }
                    else
                    {
                        // invalid 
                        return null;
                    }
                }
                resultNums = workingArray;
            }
        }
        return resultNums;
    }
    
    /// <summary>
    /// Inflates raw Deflate data, with no zlib or gzip header, and returns null if decoding throws.
    /// </summary>
    private static byte[]? DecompressBytes(byte[] compressedBytes)
    {
        byte[]? resultBytes = null;
        try
        {
            using (System.IO.MemoryStream output = new System.IO.MemoryStream())
            {
                using (System.IO.MemoryStream input = new System.IO.MemoryStream(compressedBytes))
                {
                    using (System.IO.Compression.DeflateStream dstream = new System.IO.Compression.DeflateStream(input,
                               System.IO.Compression.CompressionMode.Decompress))
                    {
                        dstream.CopyTo(output);
                    }
                }

                resultBytes = output.ToArray();
            }
        }
        catch (Exception e)
        {
            return null;
        }

        return resultBytes;
    }

    /// <summary>
    /// Produces raw Deflate data, returning null on any exception. The DeflateStream must be
    /// disposed before ToArray is read, because disposing writes the final compressed block;
    /// reading earlier would give truncated output.
    /// </summary>
    private static byte[]? CompressBytes(byte[] bytes)
    {
        byte[]? resultBytes = null;
        try
        {
         
            using (System.IO.MemoryStream output = new System.IO.MemoryStream())
            {
                using (System.IO.Compression.DeflateStream writer =
                       new System.IO.Compression.DeflateStream(output, System.IO.Compression.CompressionMode.Compress))
                {
                    writer.Write(bytes, 0, bytes.Length);
                }

                resultBytes = output.ToArray();
            }
        }
        catch (Exception e)
        {
            return null;
        }

        return resultBytes;
    }
}
