/*
 * Text constants for completing an account: title, subtitle and email address label.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class OnboardingAccountKeys
    {
        public const string AccountTitle = "Complete your account";
        public const string AccountSubtitle = "Confirm your details";
        public const string EmailAddress = "Email Address";
    }
}
