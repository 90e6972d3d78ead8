/*
 * Holds string constants for the devices page, covering adding, refreshing and connecting devices
 * and the messages shown when a connection fails. Because they are const, each value is copied
 * into referencing code at compile time, so changing one needs those callers rebuilt.
 */
namespace BlazorSharedUI.Resources.Pages;
public class DevicesKeys
{
    public const string AddDevice = "Add Device";
    public const string RefreshDevices = "Refresh Devices";
    public const string AvailableDevices = "Available Devices";

    public const string NetworkName = "_ Network";
    public const string USB = "USB";
    public const string ConnectDevice = "Connect Device";
    public const string CannotConnectDevice = "Cannot connect device";
    public const string GoBack = "Go Back";
    public const string EnsureNoOtherInstanceOpen = "Ensure No Other Instance Open";
    public const string FailedDeviceCount = "Found Failed Devices";
    public const string PleaseCheck = "Please check the following";
    public const string TryAgain = "Please Try Again";
    public const string ConnectFail = "Failed to Connect";

}
