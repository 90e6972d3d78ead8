/*
 * A single text constant for starting a new import.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class ImportDataComponentKeys
    {
        public const string StartNewImport = "StartNewImport";
    }
}
