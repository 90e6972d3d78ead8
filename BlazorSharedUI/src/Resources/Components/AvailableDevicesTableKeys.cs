/*
 * Three text constants: device name, serial number and a connect prompt.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class AvailableDevicesTableKeys
    {
        public const string DeviceName = "Device Name";
        public const string SerialNumber = "Serial Number";
        public const string ConnectADevice = "Connect a device";
    }
}
