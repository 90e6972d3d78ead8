/*
 * Text constants for validation checks: settings, adding or removing a device, stopping a check,
 * and running one.
 */
namespace BlazorSharedUI.Resources.Pages
{
    public class ValidationCheckKeys
    {
        public const string ValidationCheck = "Validation Check";
        public const string Settings = "Settings";
        public const string NewDevice = "New Device";
        public const string ValidationCheckSettings = "Validation Check Settings";
        /// <summary>
        /// RemoveDevice and StopValidationCheck hold question titles, each paired with an "Are you
        /// sure" value that follows it.
        /// </summary>
        public const string RemoveDevice = "Remove Device?";
        public const string AreYouSureRemove = "Are you sure you want to remove this device?";
        public const string Remove = "Remove";
        public const string StopValidationCheck = "Stop Validation Check?";
        public const string AreYouSureStop = "Are you sure you want to stop?";
        public const string RunValidation = "Run Validation";
    }
}
