/*
 * Defines string constants for the respirator details modal: description, size and comfort
 * assessment labels, and caption-and-button pairs for switching between a size list and entering a
 * new size.
 */
namespace BlazorSharedUI.Resources.Shared;
public class RespiratorDetailsModalKeys
{
    public const string ModalTitle = "Modal Title";
    public const string RespiratorDescription = "Respirator Description";
    public const string RespiratorSize = "Respirator Size";
    public const string ComfortAssessment = "Comfort Assessment";
    public const string ComfortAssessmentUserCompetency = "Comfort Assessment User Competency";
    public const string SwapCaptionText = "Dont see";
    public const string SwapButtonText = "Enter new size";
    public const string SwapCaptionList = "Want to choose";
    public const string SwapButtonList = "Select from list";
}
