/*
 * Reports an overall import validation result with failing record indexes grouped by reason;
 * Errors has no initializer and stays null until assigned.
 */
using Domain.Models.Person;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using static Domain.Services.ImportService;

namespace Domain.Models.Imports
{
    public class ImportValidationResultModel
    {
        public ImportResult Result { get; set; }

        public Dictionary<ImportResult, List<int>> Errors { get; set; }
    }

}
