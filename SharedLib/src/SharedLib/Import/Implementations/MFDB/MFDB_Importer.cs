/*
 * Import reads the upload's stream to its end and returns a dataset whose lists are all empty;
 * Validate returns an empty dataset without touching the file.
 */
using System.IO;

namespace SharedLib.Import.Implementations.MFDB
{
  public class MFDB_Importer : ImporterInterface
  {
    public ImportedDataset Import(ImportFile file)
    {
      var dataset = new ImportedDataset {};

      var reader = new StreamReader(file.Content);
      var fileContent = reader.ReadToEnd();
      return dataset;
    }

    public ImportedDataset Validate(ImportFile file)
    {
      var dataset = new ImportedDataset();
      return dataset;
    }
  }
}
