/*
 * Holds only the title key for the modal that selects people.
 */
namespace BlazorSharedUI.Resources.Shared;
public class SelectPeopleModalKeys
{
    public const string ModalTitle = "Modal Title";
}
