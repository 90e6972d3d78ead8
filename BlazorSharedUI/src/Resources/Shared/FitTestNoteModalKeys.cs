/*
 * Holds the title and character counter keys for the fit test note modal.
 */
namespace BlazorSharedUI.Resources.Shared;

public class FitTestNoteModalKeys
{
    public const string Title = "Title";
    public const string CharacterCounter = "CharacterCounter";
}
