namespace Domain.Entities.LegacyImport
{
    /// <summary>
    /// Explicit values are persisted in ImportRowRecord, so keep them fixed.
    /// </summary>
    public enum MfdbRecordType
    {
        People = 0,
        Respirator = 1,
        Protocol = 2,
        FitTest = 3,
        ValidationCheck = 4
    }

    /// <summary>
    /// Keeps track of rows imported from a .mfdb file. This allows us to backtrack from an entity that was imported during a MfDB Import to the corresponding row in the MfDB file that the data came from.
    /// </summary>
    internal class ImportRowRecord : _BaseEntity
    {
        /// <summary>
        /// RecordRow is counted within one record type, so the same row number can appear once per
        /// type in an import.
        /// </summary>
        public int MfdbImportId { get; set; }
        public MfdbRecordType recordType { get; set; }

        /// <summary>
        /// the row that the entity was imported from. Indicates the order or this row in the list of rows imported as this data type.
        /// </summary>
        public int RecordRow { get; set; }
    }
}
