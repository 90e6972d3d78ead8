namespace SharedLib.Import
{
    /// <summary>
    /// Defines functions for an importer
    /// </summary>
    public interface ImporterInterface
    {
        /// <summary>
        /// Takes a file and turned it into dataset w.what is needed(wanted)
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public ImportedDataset Import(ImportFile file);

        /// <summary>
        /// Returns the same dataset type as Import, so callers can inspect the parsed result.
        /// </summary>
        public ImportedDataset Validate(ImportFile file);
    }
}
