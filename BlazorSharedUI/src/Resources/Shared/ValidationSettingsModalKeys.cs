/*
 * Defines string constants for the validation check settings modal: a note that preferences are
 * saved, normal and N95 modes, a label and a limit for each check (minimum ambient, high ambient,
 * zero check, fit factor), and the default and reset keys.
 */
namespace BlazorSharedUI.Resources.Shared;
public class ValidationSettingsModalKeys
{
    public const string ValidationCheckSettings = "Validation Check Settings";
    public const string PreferencesWillBeSaved = "Preferences will be saved";
    public const string NormalMode = "Normal Mode";
    public const string N95Mode = "N95 Mode";
    public const string MinAmbient = "Min Ambient";
    public const string MinAmbientMin = "Min Ambient Min";
    public const string HighAmbient = "High Ambient";
    public const string HighAmbientMin = "High Ambient Min";
    public const string ZeroCheck = "Zero Check";
    public const string ZeroCheckRange = "Zero Check Range";
    public const string FitFactorCheck = "Fit Factor Check";
    public const string FitFactorCheckMin = "Fit Factor Check Min";
    public const string Default = "Default";
    public const string ResetToDefault = "ResetToDefault";
}
