/*
 * Condenses a person and their fit test reports into a summary holding the last passed test date,
 * the next due date and a status.
 */
using System.Collections.Generic;
using System.Linq;
using Domain.Models.FitTest;

namespace Domain.Models.Person
{
    public class PersonSummaryModel
    {
        
        public int Id {get;set;}
        public string? Name {get;set;}
        public string? EmployeeId {get;set;}
        public string? Company { get; set; }
        public Boolean MedicalClearance { get; set; }

        public DateTimeOffset? LastTest { get; set; }
        public DateTimeOffset? NextDue {get;set;}

        public PersonStatus Status{get;set;}
        

        public enum PersonStatus{
            NotTested,
            UpToDate,
            OutOfDate
        }
        
        public PersonSummaryModel(){}

        public PersonSummaryModel(ManagePersonModel person, List<FitTestReportModel>? tests){
            // A null name part becomes empty, so a missing last name leaves a trailing space.
            Name = person.FirstName + " " + person.LastName;
            EmployeeId = person.IdNumber;
            Id = person.Id;
            Company = person.Company ?? "";
            MedicalClearance = person.MedicalClearance;
            LastTest = MostRecentPassedTest(tests)?.ExamDate;
            var nextTest = NextUpcomingTest(tests);
            // Adds the testing period in months, 12 when absent; a March test with a 12-month
            // period is due the next March.
            NextDue = nextTest?.ExamDate.AddMonths(nextTest?.ProtocolTestingPeriod ?? 12);
            // No passed test gives NotTested; if every passed test is past due, NextDue is null
            // and the status is OutOfDate.
            if(LastTest == null){
                Status = PersonStatus.NotTested;
            }else if(NextDue == null){
                Status = PersonStatus.OutOfDate;                                
            }else{
                Status = PersonStatus.UpToDate;
            }
        }

        /// <summary>
        /// Passed means OverallFitFactor at or above RespiratorFitFactorPassLevel; the newest such
        /// test wins, and null when there is none.
        /// </summary>
        private FitTestReportModel? MostRecentPassedTest(List<FitTestReportModel>? tests){
            if(tests == null) return null;
            return tests.OrderByDescending(t => t.ExamDate)
                .Where(t => t.OverallFitFactor >= t.RespiratorFitFactorPassLevel).FirstOrDefault();
        }

        /// <summary>
        /// Of the passed tests not yet due, picks the one due soonest, which need not be the
        /// newest; null tests give null.
        /// </summary>
        private FitTestReportModel? NextUpcomingTest(List<FitTestReportModel>? tests){
            if(tests == null) return null;
            return tests
                .OrderBy(t => t.ExamDate.AddMonths(t?.ProtocolTestingPeriod ?? 12))
                .Where(t => t.ExamDate.AddMonths(t?.ProtocolTestingPeriod ?? 12) > DateTime.Now)
                .Where(t => t.OverallFitFactor >= t.RespiratorFitFactorPassLevel)
                .FirstOrDefault();
        }


        
    }
}
