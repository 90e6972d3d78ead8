/*
 * Text constants for a person's page: next-test status, medical clearance, a new test, card
 * printing and a scheduling notice.
 */
namespace BlazorSharedUI.Resources.Pages
{
    public class PersonDetailsKeys
    {
        public const string AllSetNextDate = "All set! Next fit test";
        public const string MedicalClearance = "Medical Clearance";
        public const string NewTest = "New Test";
        public const string PrintFitTestCard = "Print Fit Test Card";
        public const string SchedulingComing = "Scheduling coming soon";
        public const string NextTestDate = "The next fit test is due";
        public const string UpToDate = "Up to Date";
    }
}
