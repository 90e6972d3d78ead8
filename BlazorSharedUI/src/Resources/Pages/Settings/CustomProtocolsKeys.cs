/*
 * Text constants for protocol settings, including a title and a body for delete confirmation.
 */
namespace BlazorSharedUI.Resources.Pages.Settings
{
    public class CustomProtocolsKeys
    {
        public const string Protocols = "Protocols";
        public const string CreateProtocol = "CreateProtocol";
        public const string ConfirmDeleteTitle = "ConfirmDeleteTitle";
        public const string ConfirmDeleteBody = "ConfirmDeleteBody";
    }
}
