/*
 * Text constants about connected devices: serial, firmware, connection type, syncing and
 * validation checks.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class ConnectedDevicesTableKeys
    {
        public const string SerialNo = "Serial No";
        public const string Firmware = "Firmware";
        public const string LastUpdated = "Last Updated";
        public const string Connection = "Connection";
        public const string USB = "USB";
        public const string Network = "Network";
        /// <summary>
        /// Holds "NewTest" with no space, unlike the "New Test" value in ActiveTestsCardKeys; the
        /// two are not interchangeable.
        /// </summary>
        public const string NewTest = "NewTest";
        public const string ConnectADevice = "Connect a device";
        public const string CannotConnectDevice = "Cannot connect device";
        public const string SyncData = "SyncData";
        public const string SyncDataNotSupported = "Sync Data Not Supported";
        /// <summary>
        /// ValChecks holds the full text "Validation Checks".
        /// </summary>
        public const string ValChecks = "Validation Checks";
    }
}
