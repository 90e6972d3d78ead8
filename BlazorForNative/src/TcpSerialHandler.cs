/*
 * Wraps an already connected TcpClient as an ISerialHandler that exchanges ASCII text over its
 * network stream. The constructor builds the writer, Connect starts a background read loop that
 * raises OnSerialDataReceived for each non-empty line, SendSerialData writes and flushes text, and
 * Disconnect closes the writer and client.
 */
using System.Net.Sockets;
using System.Text;
using RenneRix;
using BlazorSharedUI;
using Serilog;

namespace BlazorForNative;

public class TcpSerialHandler : ISerialHandler
{
    private static readonly ILogger logger = Log.ForContext<TcpSerialHandler>();
    private readonly TcpClient m_Client;
    private readonly StreamWriter m_Writer;

    private async Task ReadLoop()
    {
        var address = AddressString();
        logger.Information("Creating reader for TCP client from {address}", address);
        using var reader = new StreamReader(m_Client.GetStream(), Encoding.ASCII);
        logger.Information("Reading lines from reader for TCP client from {address}", address);
        // ReadLineAsync returns null at end of stream, which ends the loop, and strips the line
        // terminator from each line.
        while (await reader.ReadLineAsync() is { } data)
        {
            if(data.Length <= 0) continue;
            logger.Information("Received TCP : " + data);
            // A carriage return replaces the stripped terminator, so a received "OK\r\n" is passed
            // on as "OK\r".
            OnSerialDataReceived?.Invoke(data + "\r");
        }
        logger.Information("TCP connection closed {address}", address); 
    }

    public TcpSerialHandler(TcpClient client)
    {
        m_Client = client;
        var address = AddressString();
        logger.Information("Got Tcp Connection: {address}", address);
        m_Writer = new StreamWriter(client.GetStream(), Encoding.ASCII);
    }

    async Task ISerialHandler.Connect()
    {
        // The loop is not awaited, so Connect finishes while reading continues in the background.
        ReadLoop();
    }

    Task ISerialHandler.Disconnect()
    {
        m_Writer.Close();
        m_Client.Close();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Falls back to an empty string when the remote endpoint is not an IPEndPoint or has no
    /// address.
    /// </summary>
    private string AddressString() => (m_Client.Client.RemoteEndPoint as System.Net.IPEndPoint)?.Address?.ToString() ?? "";
    string ISerialHandler.Name() => AddressString();
    async Task ISerialHandler.SendSerialData(string data)
    {
        await m_Writer.WriteAsync(data);
        // Flushing pushes each message to the socket at once instead of leaving it in the writer's
        // buffer.
        await m_Writer.FlushAsync();
    }

    DeviceConnectionType ISerialHandler.ConnectionType()
    {
        return DeviceConnectionType.Network;
    }

    public event ISerialHandler.SerialDataReceived? OnSerialDataReceived;
}
