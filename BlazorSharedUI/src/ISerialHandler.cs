/*
 * Contract for a text-based device link: strings go out through SendSerialData and come back
 * through the OnSerialDataReceived event, with asynchronous Connect and Disconnect.
 */
using RenneRix;
using System.Threading.Tasks;

namespace BlazorSharedUI
{
    public interface ISerialHandler
    {
        delegate void SerialDataReceived(string data);

        event SerialDataReceived OnSerialDataReceived;

        Task SendSerialData(string data);

        Task Connect();

        Task Disconnect();

        DeviceConnectionType ConnectionType();

        string Name();


    }
}
