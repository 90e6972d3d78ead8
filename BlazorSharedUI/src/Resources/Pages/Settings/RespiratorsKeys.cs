/*
 * A respirator settings title, plus a delete-confirmation title and body.
 */
namespace BlazorSharedUI.Resources.Pages.Settings
{
    public class RespiratorsKeys
    {
        public const string Respirators = "Respirators";
        public const string ConfirmDeleteTitle = "ConfirmDeleteTitle";
        public const string ConfirmDeleteBody = "ConfirmDeleteBody";
    }
}
