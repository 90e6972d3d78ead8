/*
 * A single "New Device" text constant, kept separate from the same value in RealtimeKeys and
 * ValidationCheckKeys.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class NewDevicePlusKeys
    {
        public const string NewDevice = "New Device";
    }
}
