/*
 * Holds only the title key for the add respirator size modal.
 */
namespace BlazorSharedUI.Resources.Shared;
public class AddRespiratorSizeModalKeys
{
    public const string ModalTitle = "Modal Title";
}
