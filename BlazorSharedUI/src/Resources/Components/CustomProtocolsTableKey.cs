/*
 * Text constants for protocol name, algorithm, period and custom entries; EOExFail's value repeats
 * its name unchanged.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class CustomProtocolsTableKey
    {
        public const string Name = "Name";
        public const string Algorithm = "Algorithm";
        public const string EOExFail = "EOExFail";
        public const string Period = "Period";
        public const string Custom = "Custom";
    }
}
