namespace Domain.Models.UploadedFile{
    /// <summary>
    /// Describes a stored file; OriginalFileName defaults to empty so it is never null.
    /// </summary>
    public class UploadedFileModel{
        public int Id{get;set;}
        public string OriginalFileName{get;set;} = string.Empty;
        public int? UploaderId{get;set;}
        public int FileSourceId{get;set;}
        /// <summary>
        /// This is where the file can be downloaded. This may be an external URL or an internal one that
        /// downloads through our app.
        /// </summary>
        public string? DownloadLocation{get;set;}
        public string? FileType{get;set;}
        /// <summary>
        /// Kilobytes as a float, so fractional sizes such as 0.5 are allowed.
        /// </summary>
        public float SizeInKb{get;set;}
        public string? Path{get;set;}
    }
}
