/*
 * Text constants for searching, dating and exporting fit-test results; several of the values are
 * joined words with no spaces.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class DashboardTableKeys
    {
        public const string SearchForPrevious = "Search for previous";
        public const string TestDate = "Test Date";
        public const string Result = "Result";
        /// <summary>
        /// Holds "StartDate" with no space, while PeopleTableKeys.StartDate holds "Start Date"; the
        /// two constants are separate strings.
        /// </summary>
        public const string StartDate = "StartDate";
        public const string EndDate = "EndDate";
        public const string Dates = "Dates";
        public const string DownloadFitTestReports = "DownloadFitTestReports";
        public const string DownloadCombinedFitTestReports = "DownloadCombinedFitTestReports";
        public const string EmailPdfDocuments = "EmailPdfDocuments";
        public const string More = "More";
        public const string EmptyTableErrorMessage = "EmptyTableErrorMessage";
    }
}
