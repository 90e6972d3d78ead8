/*
 * Text constants for overdue, upcoming and completed tests, and for last-days and next-days
 * ranges.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class DashboardCardsKeys
    {
        public const string OverdueTests = "Overdue Tests";
        public const string UpcomingTests = "Upcoming Tests";
        public const string CompletedTests = "Completed Tests";
        public const string LastDays = "Last Days";
        public const string NextDays = "Next Days";
    }
}
