/*
 * Declares an exercise-creation input that holds only the owning fit test id.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.Models.FitTest
{
    public class CreateFitTestExercises
    {
        public int FitTestId { get; set; }

    }
}
