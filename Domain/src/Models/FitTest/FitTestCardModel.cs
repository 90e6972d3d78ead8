/*
 * Groups a person's fit test reports; required forces callers to set FitTests when constructing.
 */
namespace Domain.Models.FitTest
{
    public class FitTestCardModel
    {

        public required List<FitTestReportModel> FitTests { get; set; }

        public int PersonID { get; set; }
    }
}
