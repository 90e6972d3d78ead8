/*
 * Carries the input for recording a new fit test: the ids of the person, protocol, respirator and
 * device, comfort answers, measured averages and per-exercise results. Value-type fields such as
 * DeviceId and ExamDate fall back to 0 or the default date when omitted.
 */
using Domain.Entities;
using System.ComponentModel.DataAnnotations;

namespace Domain.Models.FitTest
{
    public class CreateFitTest
    {
        public int PersonId { get; set; }
        public int? OperatorId { get; set; }
        public int ProtocolId { get; set; }
        public int RespiratorId { get; set; }
        public int DeviceId { get; set; }
        public ComfortScore? ComfortScore { get; set; }
        public ComfortCompetency? ComfortCompetency { get; set; }
        public ComfortValidation? ComfortValidation { get; set; }
        public string? MaskSize { get; set; }
        public DateTimeOffset ExamDate { get; set; }
        public double AverageAmbient { get; set; }
        public double OverallFitFactor { get; set; }
        public bool N95Enabled { get; set; }
        public string? Notes { get; set; }
        public ResultStatus? ResultStatus { get; set; }
        /// <summary>
        /// Has no initializer, so it is null unless the caller supplies a list.
        /// </summary>
        public List<FitTestExerciseModel> exercises { get; set; }
    }
}
