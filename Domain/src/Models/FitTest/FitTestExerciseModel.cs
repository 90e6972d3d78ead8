/*
 * Holds one exercise result within a fit test: its duration, fit factor, pass flag and optional
 * protocol exercise link.
 */
namespace Domain.Models.FitTest
{
    public class FitTestExerciseModel
    {
        public FitTestExerciseModel()
        {

        }

        public int FitTestId { get; set; }
        public int? ProtocolExerciseId { get; set; }

        public int DurationSeconds { get; set; }
        public double FitFactor { get; set; }
        public bool Pass { get; set; }
    }
}
