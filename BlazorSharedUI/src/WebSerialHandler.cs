/*
 * Connects a serial device through the browser's Web Serial API, using JS interop calls to
 * request, open, write to and close a port. The port comes from the constructor, and GetPortsList
 * can list ports the browser has already granted. Connect passes a reference to this object to the
 * script, which then sends incoming text to WebSerialDataReceived, and that raises
 * OnSerialDataReceived. Connect stores the reader it gets back, so it has to run before
 * Disconnect.
 */
using RenneRix;
using Microsoft.JSInterop;
using Serilog;

namespace BlazorSharedUI;

public class WebSerialHandler : ISerialHandler
{
    public IJSRuntime JSRuntime { get; set; }
    private IJSObjectReference serialPort;
    private IJSObjectReference reader;
    private int baudRate = 115200;
    
    public event ISerialHandler.SerialDataReceived? OnSerialDataReceived;
    
    public WebSerialHandler(IJSRuntime jSRuntime, IJSObjectReference port)
    {
        JSRuntime = jSRuntime;
        serialPort = port;
    }
    
    public WebSerialHandler(IJSRuntime jSRuntime)
    {
        JSRuntime = jSRuntime;
    }

    /// <summary>
    /// Called from JavaScript through the DotNetObjectReference created in Connect. It does nothing
    /// when no handler is subscribed.
    /// </summary>
    [JSInvokable]
    public void WebSerialDataReceived(string data)
    {
        OnSerialDataReceived?.Invoke(data);
    }
    
    private static readonly ILogger logger = Log.ForContext<WebSerialHandler>();
    /// <summary>
    /// Gets the granted-port array from navigator.serial.getPorts, reads its length and fetches
    /// each element with at(i), so each port costs one interop round trip.
    /// </summary>
    public static async Task<List<IJSObjectReference>> GetPortsList(IJSRuntime runtime)
    {
        IJSObjectReference allPorts = await runtime.InvokeAsync<IJSObjectReference>("navigator.serial.getPorts");
        int numPorts = await allPorts.InvokeAsync<int>("getProperty", "length");
        List<IJSObjectReference> portsList = new List<IJSObjectReference>();
        for(int i = 0; i < numPorts; i++)
        {
            IJSObjectReference port = await allPorts.InvokeAsync<IJSObjectReference>("at", i);
            portsList.Add(port);
        }

        return portsList;
    }
    
    /// <summary>
    /// Any JSException from the request is caught and ignored, so the call still completes
    /// normally.
    /// </summary>
    public async Task RequestPort() {
        try
        {
            await JSRuntime.InvokeAsync<IJSObjectReference>(
                "webSerialRequestPort"
            );
        } catch(JSException)
        {
            
        }
    }
    
    public async Task Connect() {
        Dictionary<string, string> configuration = new Dictionary<string, string>();
        configuration.Add("baudRate", this.baudRate.ToString());
        // The DotNetObjectReference lets the script call back into this instance, and the returned
        // reader object is kept so Disconnect can close it.
        this.reader = await this.JSRuntime.InvokeAsync<IJSObjectReference>(
            "webSerialOpenPort",
            this.serialPort, 
            DotNetObjectReference.Create<WebSerialHandler>(this)
        );
    }
    
    public async Task Disconnect()
    {
        await this.JSRuntime.InvokeVoidAsync(
            "webSerialClosePort",
            this.serialPort,
            this.reader
        );
    }
    
    /// <summary>
    /// Sends the text to the port opened for this handler.
    /// </summary>
    public async Task SendSerialData(string data)
    {
        await this.JSRuntime.InvokeVoidAsync(
            "webSerialWrite",
            this.serialPort,
            data
        );
    }

    public string Name()
    {
        return "WebSerial Port";
    }

    public DeviceConnectionType ConnectionType()
    {
        return DeviceConnectionType.WebSerial;
    }
}
