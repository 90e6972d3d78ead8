/*
 * Keeps uploaded files in a local folder given by FileServiceOptions.Path, with environment
 * variables in it expanded, and records each file as an UploadedFile row whose Path holds the
 * stored file name. UploadFile writes the file and then saves the row. The signature and logo
 * methods build on it to link the new id to a user or organization. DeleteFile and DownloadFile
 * find the row by id and rebuild the full path from the folder and that name.
 */
using Domain.Entities.UploadedFiles;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using Serilog;

namespace Domain.Services.FileService
{
    public class LocalFileStorageService : IFileService
    {
        protected readonly MelnelixBaseDbContext DbContext;

        private static readonly ILogger logger = Log.ForContext<LocalFileStorageService>();
        private readonly FileServiceOptions _options;

        public LocalFileStorageService(MelnelixBaseDbContext context, IOptions<FileServiceOptions> options)
        {
            DbContext = context;
            _options = options.Value;
        }

        public async Task<int> UploadFile(FileUploadModel file)
        {
            string path;
            // The file is named the same way as in the blob service: a GUID, a dash, then the
            // original name and extension.
            path = Guid.NewGuid().ToString() + "-" + Path.GetFileNameWithoutExtension(file.FileName) + Path.GetExtension(file.FileName);


            if (file.tenantId != null)
            {
                // A tenant adds tenantId plus 47 as a decimal prefix; for example, tenant 10 gives
                // "57".
                path = (file.tenantId + 47).ToString() + path;
            }

            try
            {
                // Only the folder setting is expanded here. File.Create overwrites any file with
                // the same name and fails if the folder does not exist.
                using var fileStream = File.Create(Environment.ExpandEnvironmentVariables(_options.Path) + "/" + path);

                // The upload stream may already have been read, so it is rewound before copying.
                file.FileStream.Seek(0, SeekOrigin.Begin);
                file.FileStream.CopyTo(fileStream);
            }
            catch (Exception exc)
            {
                // A write failure is logged and rethrown, so no row is saved for it.
                logger.Error(exc, exc.Message);
                throw;
            }

            // SizeInKb is the byte count divided by 1000 with the remainder dropped, so 999 bytes
            // records 0.
            var entity = new UploadedFile
            {
                OriginalFileName = file.FileName,
                Path = path,
                FileType = file.FileType,
                SizeInKb = file.FileStream.Length / 1000,
                UploaderId = file.UploaderId,
                _tenantId = file.tenantId
            };


            DbContext.UploadedFiles.Add(entity);
            await DbContext.SaveChangesAsync();
            return entity.Id;
        }


        public async Task<int> UploadSignatureFile(int userID, FileUploadModel file)
        {
            // The file is stored and its row saved before the user lookup, so a missing user still
            // leaves the file in place and its id is returned.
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
        public void DeleteFile(int id)
        {
            var fileEntity = DbContext.UploadedFiles.Where(f => f.Id == id).FirstOrDefault();

            if (fileEntity != null)
            {
                // Here expansion runs on the joined path. File.Delete does not throw for a missing
                // file in an existing folder, so the row is still removed in that case.
                File.Delete(Environment.ExpandEnvironmentVariables(_options.Path + "/" + fileEntity.Path));
                DbContext.UploadedFiles.Remove(fileEntity);
                DbContext.SaveChanges();
            }
        }
        public Task<FileDownloadModel> DownloadFile(int id)
        {
            var fileDownloadModel = new FileDownloadModel();
            var fileEntity = DbContext.UploadedFiles.Where(f => f.Id == id).FirstOrDefault();

            if (fileEntity != null)
            {
                var path = Environment.ExpandEnvironmentVariables(_options.Path + "/" + fileEntity.Path);

                try
                {
                    // The whole file is copied into memory so the FileStream closes when this
                    // block ends, and the returned MemoryStream is rewound to the start.
                    using var fstream = new FileStream(path, FileMode.Open, FileAccess.Read);

                    var ms = new MemoryStream();
                    fstream.CopyTo(ms);
                    ms.Seek(0, SeekOrigin.Begin);

                    fileDownloadModel.FileName = fileEntity.OriginalFileName;
                    fileDownloadModel.FileStream = ms;
                    fileDownloadModel.FileType = fileEntity.FileType;

                    return Task.FromResult(fileDownloadModel);
                }
                catch
                {
                    // Any read error, such as a missing file, becomes a null result, the same as
                    // an unknown id below.
                    return Task.FromResult<FileDownloadModel>(null);
                }
            }

            return Task.FromResult<FileDownloadModel>(null);
        }
    }
}
