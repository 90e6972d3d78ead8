/*
 * Text constants for an integration's connection state, sync actions, last-synced time and a share
 * message.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class IntegrationsCardKeys
    {
        public const string Disconnect = "Disconnect";
        public const string Connected = "Connected";
        public const string Disconnected = "Disconnected";
        public const string Sync = "Sync";
        public const string SyncTests = "Sync Tests";
        public const string LastSynced = "Last Synced";
        public const string ShareMessage = "ShareMessage";

    }
}
