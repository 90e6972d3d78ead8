/*
 * Holds the title and body keys confirming that a password reset email was sent.
 */
namespace BlazorSharedUI.Resources.Shared;
public class ResetPasswordEmailSentModalKeys
{
    public const string ModalTitle = "Email Sent";
    public const string ModalBody = "An email was sent";
}
