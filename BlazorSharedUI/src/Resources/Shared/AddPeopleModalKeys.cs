/*
 * Holds only the title key for the modal that adds people.
 */
namespace BlazorSharedUI.Resources.Shared;
public class AddPeopleModalKeys
{
    public const string ModalTitle = "Modal Title";
}
