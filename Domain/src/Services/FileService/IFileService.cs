/*
 * Declares uploading, downloading and deleting files by integer id, with upload variants that also
 * take a user or organization id.
 */
namespace Domain.Services.FileService
{
    public interface IFileService
    {
        Task<int> UploadFile(FileUploadModel file);
        void DeleteFile(int id);
        Task<FileDownloadModel> DownloadFile(int id);

        Task<int> UploadSignatureFile(int userID, FileUploadModel file);
        Task<int> UploadLogoFile(int orgId, FileUploadModel file);
    }
}
