/*
 * Holds the warning and rejection titles and messages for respirator comfort, plus a message for
 * failed user competency.
 */
namespace BlazorSharedUI.Resources.Shared;
public class RespiratorComfortMessageKeys
{
    public const string WarningTitle = "Warning";
    public const string RejectedTitle = "Rejected";
    public const string WarningMessage = "WarningMessage";
    public const string RejectedMessage = "RejectedMessage";
    public const string CompetencyFailedMessage = "CompetencyFailedMessage";
}
