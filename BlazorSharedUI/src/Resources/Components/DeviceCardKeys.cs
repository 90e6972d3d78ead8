/*
 * Text constants for a device panel: sample readings, validation check steps, test status and
 * timing, test actions, and error help messages. Because they are const, each value is copied into
 * calling code at build time.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class DeviceCardKeys
    {
        /// <summary>
        /// The value includes the trailing period: "No.".
        /// </summary>
        public const string No = "No.";
        public const string Serial = "Serial";
        public const string PortConnection = "Port/Connection";
        public const string AmbientMaskSample = "Ambient/Mask Sample";
        public const string AmbientValue = "Ambient Value";
        public const string MaskValue = "Mask Value";
        public const string ErrorStatus = "Error Status";
        public const string ParticleCheck = "Particle Check";
        public const string ZeroCheck = "Zero Check";
        public const string MaxFitFactorCheck = "Max Fit Factor Check";
        /// <summary>
        /// Holds "Validation Check Result", the same text as
        /// ValidationProgressKeys.ValidationCheckResult, but the two constants are independent.
        /// </summary>
        public const string ValidationCheck = "Validation Check Result";
        public const string RespiratorValue = "Respirator Value";
        public const string N95Mode = "N95 Mode";
        public const string NoDevice = "No Device";
        public const string SN = "SN";
        public const string StatusMessage = "Status Message";
        public const string WarningMessage = "Warning Message";
        public const string TestResult = "Test Result";
        /// <summary>
        /// Holds "Test Time Remaining"; ExerciseTime below follows the same pattern.
        /// </summary>
        public const string TestTime = "Test Time Remaining";
        public const string ExerciseTime = "Exercise Time Remaining";
        public const string PassValue = "Pass Value";
        public const string TestDetails = "Test Details";
        public const string Person = "Person";
        public const string RestartTest = "Restart Test";
        public const string RemoveTest = "Remove Test";
        public const string ClearTestSetup = "Clear Test Setup";
        public const string ClearTestResults = "Clear Test Results";
        public const string StartTest = "Start Test";
        public const string StopTest = "Stop Test";
        public const string RunValidationCheck = "Run Validation Check";
        public const string AmbientCount = "Ambient Count";
        public const string LiveFitFactor = "Live Fit Factor";
        /// <summary>
        /// DeviceError through HelpRetryVC form one group: a general error line, a help title and
        /// subtitle, and three retry prompts for fit test, realtime and validation check.
        /// </summary>
        public const string DeviceError = "Device encountered an error";
        public const string HelpTitle = "Device Error Help";
        public const string HelpSubtitle = "If you are experiencing issues";
        public const string HelpRetryFT = "Please retry fit test";
        public const string HelpRetryRealtime = "Please retry realtime";
        public const string HelpRetryVC = "Please retry validation check";
        public const string EditNote = "Edit Note";
        /// <summary>
        /// A single constant that joins the lost-connection notice and the refresh request.
        /// </summary>
        public const string DeviceLostConnectionPleaseRefresh = "Device Lost Connection Please Refresh";
    }
}
