/*
 * Defines string constants for the modal shown while a test runs: starting, details, analytics,
 * the exercise prompt, remaining time and the confirmations for stopping or exiting.
 */
namespace BlazorSharedUI.Resources.Shared;
public class ActiveTestModalKeys
{
    public const string StartTest = "Start Test";
    public const string TestDetails = "Test Details";
    public const string Analytics = "Analytics";
    public const string ExercisePrompt = "Exercise Prompt";
    /// <summary>
    /// The value adds the word Total to the member name's wording.
    /// </summary>
    public const string TimeRemaining = "Total Time Remaining";
    public const string StopTest = "Stop Test";
    public const string StopTestLower = "Stop Test lower";
    public const string AreYouSureStop = "Are you sure you want to stop";
    public const string StopTestAsk = "Stop Test?";
    public const string FitTestTitle = "sFitTest";
    public const string ExitTestAsk = "Exit Test?";
    public const string ExitTest = "Exit Test";
    public const string AreYouSureExit = "Are you sure you want to exit";

}
