/*
 * Text constants for account settings: email change and verification messages, password fields,
 * signature and a missing-organization notice.
 */
using System;

namespace BlazorSharedUI.Resources.Pages.Settings
{
    public class AccountSettingsKeys
    {
        public const string Account = "My Account";
        public const string ChangeEmail = "Change Email";
        public const string VerificationEmail1 = "Verification Message 1";
        public const string VerificationEmail2 = "Verification Message 2";
        public const string VerificationInProgress = "Verification In Progress";
        public const string CurrentPassword = "Current Password";
        public const string NewPassword = "New Password";
        public const string ConfirmPassword = "Confirm Password";
        /// <summary>
        /// Holds "Organization ID Not Found", the same text as in the other settings key classes,
        /// each of which keeps its own copy.
        /// </summary>
        public const string OrganizationID = "Organization ID Not Found";
        public const string Signature = "Signature";
    }
}
