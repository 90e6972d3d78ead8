/*
 * Holds string constants for the test result modal: pass or fail headings, save and exit, retry,
 * report and card actions, and two explanations of failure.
 */
namespace BlazorSharedUI.Resources.Shared;
public class TestResultsModalKeys
{
    public const string TestPassed = "Test Passed";
    public const string TestFailed = "Test Failed";
    public const string SaveExit = "Save and Exit";
    public const string Retry = "Retry";
    public const string ViewReport = "View Report";
    public const string PrintCard = "Print Card";
    public const string ExitOnFailExplanation = "Exit on fail explanation";
    public const string FailExplanation = "Fail explanation";
}
