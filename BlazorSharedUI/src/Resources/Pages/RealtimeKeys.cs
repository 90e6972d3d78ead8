/*
 * Text constants for a realtime view, grouped by the inline comments into labels, values and
 * buttons: device and respirator labels, ambient, respirator and fit factor readings, and graph
 * controls.
 */
namespace BlazorSharedUI.Resources.Pages
{
    public class RealtimeKeys
    {
        /// <summary>
        /// FitFactorGraphLabel and FitFactorValue both hold "Fit Factor" but remain separate
        /// constants.
        /// </summary>
        public const string FitFactorGraphLabel = "Fit Factor";
        // Labels
        public const string DeviceLabel = "Device";
        public const string SerialLabel = "Serial";
        public const string PortLabel = "Port/Connection";
        public const string RespiratorLabel = "Respirator";

        // Values
        public const string AmbientValue = "Ambient Value";
        public const string AmbientConcentration = "Ambient Concentration";
        public const string RespiratorValue = "Respirator Value";
        public const string FitFactorValue = "Fit Factor";
        public const string ErrorValue = "Error Status";
        // Buttons 
        public const string AddData = "Add Data";
        public const string ShowLine = "Show Line";
        public const string HideLine = "Hide Line";
        public const string GraphAmbience = "Graph Ambience";
        public const string GraphFitFactor = "Graph Fit Factor";
        public const string ToggleUpdating = "Toggle Updating";
        public const string UpdatingGraph = "Updating Graph";
        /// <summary>
        /// Purging and NewDevice belong to the buttons group only by where they are placed.
        /// </summary>
        public const string Purging = "Purging";
        public const string NewDevice = "New Device";
    }
}
