/*
 * Carries replacement notes text for the fit test with the given id.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.Models.FitTest
{
    public class FitTestNotesUpdateModel
    {
        public int TestId { get; set; }
        public string Notes { get; set; }
    }
}
