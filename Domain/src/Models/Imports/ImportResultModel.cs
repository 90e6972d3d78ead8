/*
 * Collects the outcome of an import: an overall result, accepted records grouped by create or
 * update outcome, rejected records grouped by failure reason, indexes of failing source records,
 * and counts. Each Valid and Invalid dictionary is pre-seeded with the outcome keys it expects, so
 * callers can index those keys directly and append; indexing any other key throws
 * KeyNotFoundException. Error indexes are instead grouped lazily through AddError.
 */
using Domain.Entities;
using Domain.Models.Contexts;
using Domain.Models.FitTest;
using Domain.Models.Person;
using Domain.Models.Protocol;
using Domain.Models.Respirator;
using Domain.Models.ValidationCheck;
using Domain.Services;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Domain.Models.Imports
{
    public class ImportResultModel
    {
        public ImportService.ImportResult Result { get; set; }
        /// <summary>
        /// Seeded with RecordCreated and RecordUpdated lists; assigning a new dictionary through
        /// the setter drops those seeded keys.
        /// </summary>
        public Dictionary<ImportService.ImportResult, List<PersonSummaryModel>> ValidPeople { get; set; } =
            new Dictionary<ImportService.ImportResult, List<PersonSummaryModel>>
            {
                { ImportService.ImportResult.RecordCreated, new List<PersonSummaryModel>() },
                { ImportService.ImportResult.RecordUpdated, new List<PersonSummaryModel>() }
            };

        /// <summary>
        /// Same created and updated split as ValidPeople, holding fit test reports instead of
        /// people.
        /// </summary>
        public Dictionary<ImportService.ImportResult, List<FitTestReportModel>> ValidTests { get; set; } =
            new Dictionary<ImportService.ImportResult, List<FitTestReportModel>>
            {
                { ImportService.ImportResult.RecordCreated, new List<FitTestReportModel>() },
                { ImportService.ImportResult.RecordUpdated, new List<FitTestReportModel>() }
            };

        public Dictionary<ImportService.ImportResult, List<SelectRespiratorModel>> ValidRespirators { get; set; } =
            new Dictionary<ImportService.ImportResult, List<SelectRespiratorModel>>
            {
                { ImportService.ImportResult.RecordCreated, new List<SelectRespiratorModel>() },
                { ImportService.ImportResult.RecordUpdated, new List<SelectRespiratorModel>() }
            };

        public Dictionary<ImportService.ImportResult, List<ProtocolModel>> ValidProtocols { get; set; } =
            new Dictionary<ImportService.ImportResult, List<ProtocolModel>>
            {
                { ImportService.ImportResult.RecordCreated, new List<ProtocolModel>() },
                { ImportService.ImportResult.RecordUpdated, new List<ProtocolModel>() }
            };

        public Dictionary<ImportService.ImportResult, List<ValidationCheckModel>> ValidValidationChecks { get; set; } =
            new Dictionary<ImportService.ImportResult, List<ValidationCheckModel>>
            {
                { ImportService.ImportResult.RecordCreated, new List<ValidationCheckModel>() },
                { ImportService.ImportResult.RecordUpdated, new List<ValidationCheckModel>() }
            };

        /// <summary>
        /// Stores any invalid people that were found while importing.
        /// </summary>
        public Dictionary<ImportService.ImportResult, List<PersonSummaryModel>> InvalidPeople { get; set; } =
            new Dictionary<ImportService.ImportResult, List<PersonSummaryModel>>
            {
                { ImportService.ImportResult.DuplicatePerson, new List<PersonSummaryModel>() }
            };

        /// <summary>
        /// Rejected tests are split across five seeded reasons, from a missing person, respirator,
        /// protocol or device to a duplicate test; a test lands under whichever key the caller
        /// indexes.
        /// </summary>
        public Dictionary<ImportService.ImportResult, List<FitTestReportModel>> InvalidTests { get; set; } =
            new Dictionary<ImportService.ImportResult, List<FitTestReportModel>>
            {
                { ImportService.ImportResult.PersonNotFound, new List<FitTestReportModel>() },
                { ImportService.ImportResult.RespiratorNotFound, new List<FitTestReportModel>() },
                { ImportService.ImportResult.ProtocolNotFound, new List<FitTestReportModel>() },
                { ImportService.ImportResult.DeviceNotFound, new List<FitTestReportModel>() },
                { ImportService.ImportResult.DuplicateTest, new List<FitTestReportModel>() }
            };

        /// <summary>
        /// Only RespiratorNotFound is seeded, so filing a rejected respirator under another reason
        /// needs that key added first.
        /// </summary>
        public Dictionary<ImportService.ImportResult, List<SelectRespiratorModel>> InvalidRespirators { get; set; } =
             new Dictionary<ImportService.ImportResult, List<SelectRespiratorModel>>
             {
                { ImportService.ImportResult.RespiratorNotFound, new List<SelectRespiratorModel>() }
             };

        /// <summary>
        /// Seeded with ProtocolNotFound alone; other reasons must be added before use.
        /// </summary>
        public Dictionary<ImportService.ImportResult, List<ProtocolModel>> InvalidProtocols { get; set; } =
             new Dictionary<ImportService.ImportResult, List<ProtocolModel>>
             {
                { ImportService.ImportResult.ProtocolNotFound, new List<ProtocolModel>() }
             };

        /// <summary>
        /// Seeded with DeviceNotFound and ValidationError, the two reasons a validation check can
        /// be filed under without adding a key.
        /// </summary>
        public Dictionary<ImportService.ImportResult, List<ValidationCheckModel>> InvalidValidationChecks { get; set; } =
             new Dictionary<ImportService.ImportResult, List<ValidationCheckModel>>
             {
                { ImportService.ImportResult.DeviceNotFound, new List<ValidationCheckModel>() },
                { ImportService.ImportResult.ValidationError, new List<ValidationCheckModel>() }
             };

        /// <summary>
        /// Appends a source record index under the given reason, creating that reason's list on
        /// first use. Example: AddError(DuplicateTest, 3) then AddError(DuplicateTest, 7) leaves
        /// ErrorRecords[DuplicateTest] as [3, 7]; repeating an index stores it twice.
        /// </summary>
        public void AddError(ImportService.ImportResult result, int recordIndex)
        {
            // ErrorRecords starts empty, so the first error of each reason must create its list
            // before Add can be called.
            if (!ErrorRecords.ContainsKey(result))
            {
                ErrorRecords[result] = new List<int>();
            }
            ErrorRecords[result].Add(recordIndex);
        }

        /// <summary>
        /// Declared after AddError but initialized at construction, so AddError finds a non-null
        /// dictionary unless a caller assigns null through the setter.
        /// </summary>
        public Dictionary<ImportService.ImportResult, List<int>> ErrorRecords { get; set; } = new();
        /// <summary>
        /// Plain counters starting at 0; nothing in this class changes them, so they hold only what
        /// the caller sets.
        /// </summary>
        public int PeopleAdded { get; set; }
        public int PeopleRevived { get; set; }
        public int TestsAdded { get; set; }
        public int RespiratorsAdded { get; set; }
        public int RespiratorsRevived { get; set; }
    }
}
