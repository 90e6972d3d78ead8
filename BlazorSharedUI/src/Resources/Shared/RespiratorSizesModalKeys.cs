/*
 * Holds the keys for listing respirator sizes, adding a size and confirming a size's deletion.
 */
namespace BlazorSharedUI.Resources.Shared;
public class RespiratorSizesModalKeys
{
    public const string ModalTitle = "Modal Title";
    public const string AddNew = "Add New Size";
    public const string DeleteSize = "Delete Respirator Size";
    public const string DeleteConfirm = "Are you sure";
}
