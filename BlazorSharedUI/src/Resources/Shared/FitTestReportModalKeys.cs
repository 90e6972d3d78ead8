/*
 * Defines string constants for the fit test report modal: actions for printing, emailing,
 * downloading, viewing and saving, labels for test, respirator and protocol details, exercise
 * results, comfort assessment labels and the option to include a fit test card.
 */
namespace BlazorSharedUI.Resources.Shared;
public class FitTestReportModalKeys
{
    public const string FitTestReport = "Fit Test Report";
    public const string PrintReport = "Print Report";
    public const string EmailReport = "EmailReport";
    public const string TestDetails = "Test Details";
    public const string EmployeeId = "Employee ID";
    public const string LastTestDate = "Last Test Date";
    public const string NextDueDate = "Next Due Date";
    /// <summary>
    /// The value uses the abbreviation S/N, so it contains a slash.
    /// </summary>
    public const string DeviceSerialNumber = "Device S/N";
    public const string OperatorName = "Operator Name";
    public const string RespiratorProtocolDetails = "Respirator/Protocol Details";
    public const string Manufacturer = "Manufacturer";
    public const string RespiratorSize = "Respirator Size";
    public const string PassLevel = "Pass Level";
    public const string RespiratorStyle = "Respirator Style";
    public const string ApprovalNumber = "Approval Number";
    public const string ExerciseDetails = "Exercise Details";
    /// <summary>
    /// The value ends with a colon, unlike the other labels here.
    /// </summary>
    public const string OverallFF = "Overall FF:";
    public const string Duration = "Duration";
    public const string Pass = "Pass";
    public const string DownloadR = "DownloadR";
    public const string ViewReport = "ViewReport";
    public const string SaveReport = "SaveReport";
    public const string ComfortScore = "ComfortScore";
    public const string ComfortUserCompetency = "ComfortUserCompetency";
    public const string ComfortValidation = "ComfortValidation";
    public const string IncludeFitTestCardInReports = "IncludeFitTestCardInReports";
}
