/*
 * Defines the new fit test page's string constants: the title, labels for starting and stopping
 * all tests, and status keys for cancelled tests and for each kind of failure.
 */
namespace BlazorSharedUI.Resources.Pages;

public class NewFitTestKeys
{
    public const string PageTitle = "Page Title";
    public const string StartAllTests = "Start All Tests";
    public const string StopAllTests = "Stop All Tests";

    public const string StatusCancelled = "Status Cancelled";
    public const string StatusFailed = "Status Failed";
    public const string StatusFailedEarly = "Status Failed Early";
    public const string StatusFailedAmbient = "Status Failed Ambient";
    public const string StatusFailedComfortAssessment = "Status Failed Comfort Assessment";
    public const string NewFitTest = "New Fit Test";

}
