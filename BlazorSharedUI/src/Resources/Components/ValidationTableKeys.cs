/*
 * A single search text constant for validation records.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class ValidationTableKeys
    {
        public const string ValidationSearch = "ValidationSearch";
    }
}
