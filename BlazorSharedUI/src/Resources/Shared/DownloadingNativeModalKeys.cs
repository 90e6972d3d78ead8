/*
 * Holds the title and the normal and error body keys for the native download modal.
 */
namespace BlazorSharedUI.Resources.Shared;
public class DownloadingNativeModalKeys
{
    public const string ModalTitle = "Downloading";
    public const string ModalBody = "Downloading Message";
    public const string ModalBodyError = "Error Message";
}
