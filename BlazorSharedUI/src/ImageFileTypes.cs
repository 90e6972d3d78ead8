/*
 * Maps a MIME type string to one of the ImageFileType values, keeping null input apart from
 * unrecognised types.
 */
namespace BlazorSharedUI;
public enum ImageFileType
{
    Jpeg,
    Png,
    Gif,
    Null,
    Other
}
public class ImageFileTypes
{



    static public ImageFileType GetImageFileType(string mimeType)
    {
        if (mimeType == null)
            return ImageFileType.Null;

        // Matching is exact and case-sensitive: "image/JPEG" and "image/jpg" both fall through to
        // Other.
        switch (mimeType)
        {
            case "image/jpeg":
                return ImageFileType.Jpeg;
            case "image/png":
                return ImageFileType.Png;
            case "image/gif":
                return ImageFileType.Gif;
        }

        return ImageFileType.Other;
    }
}
