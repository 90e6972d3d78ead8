/*
 * Reads person records from CSV content with CsvHelper, matches columns by header name onto
 * PersonImportRow, and copies each row into an ExternalPerson in a new ImportedDataset. The
 * constructor builds one configuration, and its callbacks append to the instance's Errors list.
 * Import clears that list first, so each call records only its own file's problems. The errors
 * stay in the private list and are not put into the result. Validate simply runs Import.
 */
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.Configuration.Attributes;
using SharedLib.Import;
using SharedLib.Import.Implementations.CSV;
using System.Globalization;

namespace SharedLib.Import.Implementations.CSV
{

    public class CSV_PersonImporter : ImporterInterface
    {

        private readonly CsvConfiguration _csvConfiguration;

        private List<CsvError> Errors;
        string CurrentFileName = "";

        /// <summary>
        /// Contstructor
        /// </summary>
        public CSV_PersonImporter()
        {
            Errors = new List<CsvError>();
            // Headers are lowercased and trimmed before matching, so a file header "First Name "
            // matches the Name("first name") mapping; values are parsed with the current culture.
            _csvConfiguration = new CsvConfiguration(CultureInfo.CurrentCulture)
            {
                PrepareHeaderForMatch = (args => args.Header.ToLower().Trim()),
                HasHeaderRecord = true,
                BadDataFound = context =>
                {
                    Errors.Add(new CsvError(1, context.RawRecord, "Malformed Csv Data"));
                },
                HeaderValidated = headerArgs =>
                {
                    var invalidHeadersCount = headerArgs.InvalidHeaders.Count();

                },
                ReadingExceptionOccurred = (readingException) =>
                {
                    Errors.Add(new CsvError(1, readingException.Exception.Message, "Conversion failed"));
                    // Returning false means the reading exception is not rethrown, so the failure
                    // is only recorded.
                    return false;
                },
                MissingFieldFound = args =>
                {
                    // The missing field is logged under its index with the first of its possible
                    // header names.
                    Errors.Add(new CsvError(args.Index, args.HeaderNames.First(), "Missing header"));
                    /**
                     * Field is missing
                     */
                },

            };

        }

        public ImportedDataset Import(ImportFile file)
        {
            var result = new ImportedDataset();
            Errors.Clear();
            var csv = new CsvReader(new StreamReader(file.Content), _csvConfiguration);
            var rows = new List<PersonImportRow>();
            try
            {
                // ToList reads the whole file before any person is copied, so an exception partway
                // through leaves result with no persons.
                foreach (var record in csv.GetRecords<PersonImportRow>().ToList())
                {
                    result.Persons.Add(new ExternalPerson()
                    {
                        FirstName = record.FirstName,
                        LastName = record.LastName,
                        MiddleName = record.MiddleName,
                        IdNumber = record.IdNumber,
                        MedicalClearance = record.MedicalClearance,
                        DateOfBirth = record.DateOfBirth,
                        Company = record.Company,
                        MaskSize = record.MaskSize,
                    });
                }
            }
            catch (Exception ex)
            {
                // Every failure caught here is recorded with row value 1, whatever record caused
                // it.
                Errors.Add(new CsvError(1, ex.Message, "Import failed"));
            }

            // Errors is cleared at the start of each call, so it holds only this file's errors.
            var issuesExit = Errors.Any();
            return result;
        }

        /// <summary>
        /// Produces exactly what Import produces, including clearing and refilling Errors.
        /// </summary>
        public ImportedDataset Validate(ImportFile file)
        {
            return Import(file);
        }


    }

    /// <summary>
    /// Every mapped name is lowercase, matching the lowercased file headers; a MedicalClearance or
    /// DateOfBirth value that fails to convert goes to ReadingExceptionOccurred.
    /// </summary>
    public class PersonImportRow
    {
        [Name("first name")]
        public string FirstName { get; set; }
        [Name("last name")]
        public string LastName { get; set; }

        [Name("middle name")]
        public string MiddleName { get; set; }

        [Name("id number")]
        public string IdNumber { get; set; }

        [Name("medical clearance")]
        public bool MedicalClearance { get; set; }

        [Name("date of birth")]
        public DateTimeOffset DateOfBirth { get; set; }

        [Name("company")]
        public string Company { get; set; }

        [Name("mask size")]
        public string MaskSize { get; set; }


    }

}
