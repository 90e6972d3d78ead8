/*
 * Bundles a person with one fit test report and a list of reports; both start null.
 */
using Domain.Models.Person;
using System.Collections.Generic;

namespace Domain.Models.FitTest
{
    public class CombinedPdfModel
    {
        public FitTestReportModel FitTest { get; set; }
        public List<FitTestReportModel> FitTests { get; set; }
        public ManagePersonModel Person { get; set; }
    }
}
