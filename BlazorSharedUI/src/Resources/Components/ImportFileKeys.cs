/*
 * Two prompt constants, internal so they are visible only inside this assembly.
 */
namespace BlazorSharedUI.Resources.Components
{
    internal class ImportFileKeys
    {
        public const string DevicePrompt = "Device Prompt";
        public const string FilePrompt = "File Prompt";
    }
}
