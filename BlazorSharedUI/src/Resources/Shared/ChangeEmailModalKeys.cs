/*
 * Holds the keys for prompting for a new email address and for the verification message.
 */
namespace BlazorSharedUI.Resources.Shared;
public class ChangeEmailModalKeys
{
    public const string EnterNewEmail = "EnterNewEmail";
    public const string VerificationMessage = "VerificationMessage";
}
