/*
 * Records one respirator fit test: the person tested, the operator, the respirator, the mask size,
 * the comfort answers, the protocol and device, the measured ambient and overall fit factors, an
 * optional outcome and the exercise rows. Each related entity is an Id property tied by a
 * foreign-key attribute to its navigation.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    internal class FitTest : _BaseEntity
    {
        public FitTest()
        {

        }

        public int PersonId { get; set; }
        [ForeignKey("PersonId")]
        public Person Person { get; set; } = default!;

        /// <summary>
        /// Operator is optional, and OperatorName is separate text that does not depend on
        /// OperatorId being set.
        /// </summary>
        public int? OperatorId { get; set; }
        [ForeignKey("OperatorId")]
        public User? Operator { get; set; } = default!;
        public string OperatorName { get; set; }

        public int RespiratorId { get; set; }
        [ForeignKey("RespiratorId")]
        public Respirator Respirator { get; set; } = default!;
        public string MaskSize { get; set; }
        public ComfortScore? ComfortScore { get; set; }
        public ComfortCompetency? ComfortCompetency { get; set; }
        public ComfortValidation? ComfortValidation { get; set; }


        public int ProtocolId { get; set; }
        [ForeignKey("ProtocolId")]
        public Protocol Protocol { get; set; } = default!;

        public int? DeviceId { get; set; }
        [ForeignKey("DeviceId")]
        public RenneRix? Device { get; set; } = default!;

        public DateTimeOffset ExamDate { get; set; }
        public double AverageAmbient { get; set; }
        public double OverallFitFactor { get; set; }
        public string? ExternalId { get; set; }
        public bool N95Enabled { get; set; }
        public string? Notes { get; set; }
        /// <summary>
        /// Nullable, so a test can be stored without an outcome; the three comfort fields are also
        /// nullable on top of their NotRecorded values.
        /// </summary>
        public ResultStatus? ResultStatus { get; set; }

        /// <summary>
        /// Getter-only and created empty, so callers add rows instead of assigning a new list.
        /// </summary>
        public List<FitTestExercise> Exercises { get; } = new List<FitTestExercise>();


    }
}
