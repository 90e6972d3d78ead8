/*
 * Represents a stored fit test with its person, operator, device and protocol ids, comfort
 * answers, measured values, exercise results and external sync state. Nullable enums and strings
 * stay null when unknown, while the exercise list starts empty rather than null.
 */
using Domain.Entities;

namespace Domain.Models.FitTest
{
    public class FitTestModel
    {
        public int Id { get; set; }
        public int PersonId { get; set; }
        public int? OperatorId { get; set; }
        public string? OperatorName { get; set; }
        public int RespiratorId { get; set; }
        public string? MaskSize { get; set; }
        public ComfortScore? ComfortScore { get; set; }
        public ComfortCompetency? ComfortCompetency { get; set; }
        public ComfortValidation? ComfortValidation { get; set; }
        public int ProtocolId { get; set; }
        public int? DeviceId { get; set; }
        public DateTimeOffset ExamDate { get; set; }
        public double AverageAmbient { get; set; }
        public double OverallFitFactor { get; set; }
        public bool N95Enabled { get; set; }
        public string? Notes { get; set; }
        public ResultStatus? ResultStatus { get; set; }
        public string? ExternalId { get; set; }
        /// <summary>
        /// True for any non-null ExternalId, including an empty string, whereas
        /// FitTestReportModel.IsSynced treats an empty id as not synced.
        /// </summary>
        public bool ExternalSynced => ExternalId != null;
        public string? CompanyName { get; set; }
        public bool CanBeSynced { get; set; }
        public List<FitTestExerciseModel> Exercises { get; set; } = new List<FitTestExerciseModel>();
    }
}
