/*
 * Text constants for choosing a Cloud plan, with a skip-for-now option.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class OnboardingSubscriptionKeys
    {
        public const string SubscriptionTitle = "Choose a Cloud plan";
        public const string SubscriptionSubtitle = "Three great options";
        public const string SkipForNow = "Skip for now";
    }
}
