/*
 * Text constants for the stages of a validation check: a minimum particle check with the HEPA
 * filter removed, a zero check with a zero filter connected, a maximum fit factor check, and the
 * result. Members are grouped by stage, but declaration order has no effect on const fields.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class ValidationProgressKeys
    {
        public const string MinParticleCheck = "Minimum Particle Check";
        public const string RemoveHepaFilter = "Remove HEPA Filter";
        public const string TimeRemaining = "Time Remaining";
        public const string ParticleCheckInProgress = "Particle Check in progress";
        public const string ZeroCheck = "Zero Check";
        public const string PleaseConnectZeroFilter = "Please connect a Zero Filter";
        public const string MakeSureYourDeviceRemainsOn = "Make sure your device remains on";
        public const string YouMayStartANewValidationCheck = "You may now adjust settings and start a new validation check";
        public const string ZeroCheckInProgress = "Zero Check in progress";
        public const string MaxFitFactorCheck = "Maximum Fit Factor Check";
        public const string CheckingMaxFitFactor = "Checking maximum fit factor";
        public const string ValidationCheckResult = "Validation Check Result";
        /// <summary>
        /// Despite its name, the value says that the results have been calculated.
        /// </summary>
        public const string CaclulatingValidationResults = "Validation check results have been calculated";
    }
}
