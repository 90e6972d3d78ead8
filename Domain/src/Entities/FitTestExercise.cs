/*
 * One exercise row within a fit test, with its duration, an integer fit factor and a pass flag,
 * linked back by FitTestId and optionally to the protocol step it follows.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    internal class FitTestExercise : _BaseEntity
    {
        public FitTestExercise()
        {

        }

        public int FitTestId { get; set; }

        public int? ProtocolExerciseId { get; set; }
        [ForeignKey("ProtocolExerciseId")]
        public ProtocolExercise? ProtocolExercise { get; set; }
        public int DurationSeconds { get; set; }
        public int FitFactor { get; set; }
        public bool Pass { get; set; }
    }
}
