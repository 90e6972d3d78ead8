/*
 * Import and Validate each return a new dataset with empty lists, and neither reads the uploaded
 * file.
 */
namespace SharedLib.Import.Implementations.MFDBLite
{
  public class MDFBLite_Importer : ImporterInterface
  {

    public ImportedDataset Import(ImportFile file)
    {
      var dataset = new ImportedDataset {};
      return dataset;
    }

    public ImportedDataset Validate(ImportFile file)
    {
      var dataset = new ImportedDataset();
      return dataset;
    }
  }
}
