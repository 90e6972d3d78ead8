/*
 * Holds only the title key for the archived respirators modal.
 */
namespace BlazorSharedUI.Resources.Shared;
public class ArchivedRespiratorsModalKeys
{
    public const string ModalTitle = "ArchivedRespirators";
}
