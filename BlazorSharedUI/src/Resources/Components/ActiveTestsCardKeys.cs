/*
 * Text constants covering active tests, a new test, validation checks and device connection.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class ActiveTestsCardKeys
    {
        public const string ActiveTests = "Active Tests";
        public const string NoActiveTests = "No Active Tests";
        public const string NewTest = "New Test";
        public const string ValidationCheck = "Validation Check";
        public const string RunValidationCheck = "Run Validation Check";
        public const string ValidationExplanation = "Validation Check Explanation";
        /// <summary>
        /// The value is "sFitTest", and any caller receives exactly that string.
        /// </summary>
        public const string FitTestTitle = "sFitTest";
        /// <summary>
        /// Holds the singular "Connect Device", although the member name is plural.
        /// </summary>
        public const string ConnectDevices = "Connect Device";
        public const string ConnectDevicesExplanation = "Connect Devices Explanation";
    }
}
