/*
 * Text constants for regional preferences: heading, location subtitle and a state or province
 * label.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class OnboardingRegionalKeys
    {
        public const string RegionalPreferences = "Regional Preferences";
        public const string RegionalSubtitle = "Enter your location";
        public const string State = "State / Province";
    }
}
