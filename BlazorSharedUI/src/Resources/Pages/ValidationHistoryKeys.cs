/*
 * A single constant for a validation history title.
 */
namespace BlazorSharedUI.Resources.Pages
{
    public class ValidationHistoryKeys
    {
        public const string ValidationHistory = "Validation History";

    }
}
