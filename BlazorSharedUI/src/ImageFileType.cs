/*
 * Image format tags; Null is an ordinary member, and default(ImageFileType) is Jpeg.
 */
namespace BlazorSharedUI
{
    public enum ImageFileType
    {
        Jpeg,
        Png,
        Gif,
        Other,
        Null
    }
}
