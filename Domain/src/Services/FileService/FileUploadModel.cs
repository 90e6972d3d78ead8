/*
 * Upload input for the file services; a tenantId prefixes the stored name and tags the saved row.
 */
namespace Domain.Services.FileService
{
    public class FileUploadModel
    {
        public int? UploaderId { get; set; }
        public int? tenantId { get; set; }
        public string FileName { get; set; }
        public string FileType { get; set; }
        public int FileStoreId { get; set; }
        public MemoryStream FileStream { get; set; }
    }
}
