/*
 * Describes a stored file by uploader, type, size in kilobytes, path and original name, and
 * separately a source record pairing a path with a FileSourceType of Local or AzureStorage.
 */
namespace Domain.Entities.UploadedFiles
{
    public enum FileSourceType
    {
        Local,
        AzureStorage
    }

    internal class UploadedFile : _BaseEntity
    {
        public UploadedFile()
        {

        }

        public int? UploaderId { get; set; }
        public string FileType { get; set; } = default!;
        public float SizeInKb { get; set; }
        public string Path { get; set; }
        public string OriginalFileName { get; set; } = string.Empty;

    }

    internal class UploadedFileSource : _BaseEntity
    {
        public UploadedFileSource()
        {

        }
        public FileSourceType SourceType { get; set; }
        public string Path { get; set; }
    }
}
