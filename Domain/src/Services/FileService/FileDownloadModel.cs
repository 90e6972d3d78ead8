/*
 * Carries a downloaded file's original name, type and in-memory content back to the caller.
 */
namespace Domain.Services.FileService
{
    public class FileDownloadModel
    {
        public string FileName { get; set; }
        public string FileType { get; set; }
        public MemoryStream FileStream { get; set; }
    }
}
