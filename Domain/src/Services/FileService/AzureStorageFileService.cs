/*
 * Stores uploaded files as blobs in one Azure container, named by FileServiceOptions.Path, and
 * keeps a matching UploadedFile row whose Path column holds the blob name. UploadFile writes the
 * blob first and then saves the row, returning the row id. The signature and logo methods call it
 * and then link that id to a user or organization. DeleteFile and DownloadFile look the row up by
 * id and use its Path to reach the blob.
 */
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Domain.Entities.UploadedFiles;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;

namespace Domain.Services.FileService
{
    public class AzureStorageFileService : IFileService
    {
        protected readonly MelnelixBaseDbContext DbContext;
        private readonly BlobServiceClient _blobServiceClient;
        private readonly FileServiceOptions _options;

        public AzureStorageFileService(MelnelixBaseDbContext context, BlobServiceClient blobServiceClient, IOptions<FileServiceOptions> options)
        {
            DbContext = context;
            _blobServiceClient = blobServiceClient;
            _options = options.Value;
        }
        public async Task<int> UploadFile(FileUploadModel file)
        {
            string path;
            // The GUID prefix keeps blob names unique when two uploads share a file name, so
            // "report.pdf" is stored as a new GUID, a dash, then "report.pdf".
            var fileName = Guid.NewGuid().ToString() + "-" + Path.GetFileNameWithoutExtension(file.FileName) + Path.GetExtension(file.FileName);


            if (file.tenantId != null)
            {
                // With a tenant, the prefix is tenantId plus 47 written as decimal text, with no
                // separator; for example, tenant 3 puts "50" in front of the GUID name.
                fileName = (file.tenantId + 47).ToString() + fileName;
            }

            path = _options.Path;

            file.FileStream.Position = 0; // Ensure the stream is at the beginning

            var container = _blobServiceClient.GetBlobContainerClient(path);

            // UploadBlobAsync does not overwrite an existing blob, so it relies on the unique name
            // above, and the row is saved only after this call succeeds.
            await container.UploadBlobAsync(fileName, file.FileStream);

            // SizeInKb divides the byte count by 1000 and drops the remainder, so 2500 bytes gives
            // 2 and anything under 1000 bytes gives 0.
            var entity = new UploadedFile
            {
                OriginalFileName = file.FileName,
                Path = fileName,
                FileType = file.FileType,
                SizeInKb = file.FileStream.Length / 1000,
                UploaderId = file.UploaderId,
                _tenantId = file.tenantId
            };


            DbContext.UploadedFiles.Add(entity);
            await DbContext.SaveChangesAsync();
            return entity.Id;
        }

        public void DeleteFile(int id)
        {
            var fileEntity = DbContext.UploadedFiles.Where(f => f.Id == id).FirstOrDefault();

            if (fileEntity != null)
            {
                var path = _options.Path;
                var container = _blobServiceClient.GetBlobContainerClient(path);

                // The blob is deleted before the row, a missing blob is ignored and the row is
                // still removed, and an unknown id does nothing.
                container.DeleteBlobIfExists(fileEntity.Path, DeleteSnapshotsOption.None, null, CancellationToken.None);

                DbContext.UploadedFiles.Remove(fileEntity);
                DbContext.SaveChanges();
            }
        }

        public async Task<int> UploadSignatureFile(int userID, FileUploadModel file)
        {
            // The file and its row are saved even when no user has userID, and the new file id is
            // returned either way.
            var fileId = await this.UploadFile(file);
            var user = await DbContext.Users.Where(u => u.Id == userID).FirstOrDefaultAsync();

            if (user != null)
            {
                user.SignatureImageId = fileId;
                await DbContext.SaveChangesAsync();
            }

            return fileId;


        }

        public async Task<int> UploadLogoFile(int orgID, FileUploadModel file)
        {
            var fileId = await this.UploadFile(file);
            var org = await DbContext.Organizations.Where(u => u.Id == orgID).FirstOrDefaultAsync();

            if (org != null)
            {
                org.LogoFileId = fileId;
                await DbContext.SaveChangesAsync();
            }

            return fileId;
        }

        public async Task<FileDownloadModel> DownloadFile(int id)
        {
            var fileDownloadModel = new FileDownloadModel();
            var fileEntity = DbContext.UploadedFiles.Where(f => f.Id == id).FirstOrDefault();

            if (fileEntity != null)
            {
                var path = _options.Path;
                var container = _blobServiceClient.GetBlobContainerClient(path);
                var blob = container.GetBlobClient(fileEntity.Path);

                var ms = new MemoryStream();
                await blob.DownloadToAsync(ms);
                // Rewinds the stream so the caller reads from the start; the caller receives the
                // stream still open.
                ms.Seek(0, SeekOrigin.Begin);

                fileDownloadModel.FileName = fileEntity.OriginalFileName;
                fileDownloadModel.FileStream = ms;
                fileDownloadModel.FileType = fileEntity.FileType;

                return fileDownloadModel;
            }

            // A missing row throws here, while the local storage service returns null for the same
            // case.
            throw new Exception("File not found in database");
        }
    }
}
