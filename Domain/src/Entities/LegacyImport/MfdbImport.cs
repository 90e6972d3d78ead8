namespace Domain.Entities.LegacyImport
{
    /// <summary>
    /// Keeps track of MFDB imports. This can be used to audit versions of data training imported via .mfdb so that we 
    /// differentiate between data that was imported and data that was not imported. 
    /// </summary>
    internal class MfdbImport : _BaseEntity
    {

        public MfdbImport()
        {

        }

        public int OrgId { get; set; }

        /// <summary>
        /// id to the stored location of the MFDB file that was imported.
        /// </summary>
        public int UploadedFileId { get; set; }
        // Can be used in the event that we cancel operations in the middle of importing. In the event error occurs while importing this value would be false.
        public bool DidSucceed { get; set; }

        /// <summary>
        /// ImportTime is separate from CreatedDate, so the two may differ.
        /// </summary>
        public DateTimeOffset ImportTime { get; set; }

    }
}
