/*
 * Holds the image format error keys; because the class is internal, it is visible only within this
 * assembly.
 */
namespace BlazorSharedUI.Resources.Shared;
internal class ImageAcceptErrorKeys
{
    public const string ModalTitle = "ImageFormat";
    public const string ModalBody = "ImagesType";
}
