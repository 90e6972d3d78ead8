/*
 * Text constants for live fit factor, ambient count, respirator and pass values; const values are
 * compiled into every caller, so changing one means rebuilding those callers.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class ActiveTestAnalyticsKeys
    {
        public const string LiveFitFactor = "Live Fit Factor";
        public const string NA = "N/A";
        public const string AmbientCount = "Ambient Count";
        public const string RespiratorValue = "Respirator Value";
        /// <summary>
        /// The value starts with a space, and that space is part of the string callers receive.
        /// </summary>
        public const string PassValue = " Pass Value";
        public const string OverallFitFactor = "Overall Fit Factor";
    }
}
