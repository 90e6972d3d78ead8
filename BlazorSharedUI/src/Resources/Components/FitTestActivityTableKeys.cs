/*
 * Text constants for a fit-test activity list: title, date, result and a no-activity message.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class FitTestActivityTableKeys
    {
        public const string FitTestActivity = "Fit Test Activity";
        public const string Date = "Date";
        public const string Result = "Result";
        public const string NoFitTest = "No Fit Test activity";
    }
}
