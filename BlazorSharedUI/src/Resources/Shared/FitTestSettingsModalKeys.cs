/*
 * Defines string constants for the fit test settings modal: concentration warning ranges in normal
 * and N95 modes, the high concentration level, ending a test early, generator use, defaults, range
 * error messages and printing preferences.
 */
namespace BlazorSharedUI.Resources.Shared;
public class FitTestSettingsModalKeys
{
    public const string FitTestSettings = "Fit Test Settings";
    public const string ConcentrationWarningRange = "Concentration Warning Range";
    public const string OnRange = "On Range";
    public const string OffRange = "Off Range";
    public const string N95OnRange = "N95 On Range";
    public const string N95OffRange = "N95 Off Range";
    public const string HighConcentrationWarningLevel = "High Concentration Warning Level";
    public const string EndTestWhenPassingFitFactorImpossible = "End Test when a passing fit factor becomes impossible";
    public const string UseGenerator = "Use Generator";

    /// <summary>
    /// Short uppercase labels for the on and off states, separate from the longer range keys above.
    /// </summary>
    public const string On = "ON";
    public const string Off = "OFF";
    public const string N95On = "N95 ON";
    public const string N95Off = "N95 OFF";
    public const string Default = "Default";
    public const string ResetToDefault = "Reset To Default";
    /// <summary>
    /// These five messages state a range of 100 to 30000 cm3 only as text; nothing in this class
    /// checks a value against it.
    /// </summary>
    public const string ConcLevelErrorMessage = "Concentration Level must be in the range of 100 to 30000 cm3";
    public const string N95OnErrorMessage = "N95 On Level must be in the range of 100 to 30000 cm3";
    public const string OnErrorMessage = "On Level must be in the range of 100 to 30000 cm3";
    public const string N95OffErrorMessage = "N95 Off Level must be in the range of 100 to 30000 cm3";
    public const string OffErrorMessage = "Off Level must be in the range of 100 to 30000 cm3";
    public const string FitTestMinAmbientInValidationCheckSettings = "FitTestMinAmbientInValidationCheckSettings";

    /// <summary>
    /// The values of the three printing keys carry a Setting suffix that the member names leave
    /// out.
    /// </summary>
    public const string AutoPrint = "FitTestAutoPrintSetting";
    public const string PrintFailedTest = "FitTestPrintFailedTestSetting";
    public const string CurrentPrinterName = "FitTestCurrentPrinterNameSetting";
}
