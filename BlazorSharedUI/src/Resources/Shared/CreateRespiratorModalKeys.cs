/*
 * Defines string constants for the custom respirator modal: its title and fields, labels for
 * switching between picking from a list and typing a custom entry, the validation and submission
 * error messages, and the title and body for editing.
 */
namespace BlazorSharedUI.Resources.Shared;

public class CreateRespiratorModalKeys
{
    public const string ModalTitle = "Create Custom Respirator";
    public const string ModalDescription = "To create a custom respirator";
    public const string Manufacturer = "Manufacturer";
    public const string Style = "Style";
    public const string PassValue = "Pass Value";
    public const string Sizes = "Sizes";
    public const string NIOSHApproval = "NIOSH Approval";
    public const string N95 = "N95";
    public const string Optional = "optional";
    public const string ErrorSubmitting = "Error Submitting";
    /// <summary>
    /// The four Swap keys form two caption-and-button pairs, one for each direction of the switch
    /// between list and text entry.
    /// </summary>
    public const string SwapCaptionList = "Want to choose";
    public const string SwapButtonList = "Select from list";
    public const string SwapCaptionText = "Dont see";
    public const string SwapButtonText = "Enter custom";
    public const string UnAuthorized = "UnAuthorized";
    public const string Duplicate = "Duplicate";
    public const string ManufWhiteSpace = "ManufWhiteSpace";
    public const string ManufEmpty = "ManufEmpty";
    public const string ModelEmpty = "ModelEmpty";
    public const string StyleEmpty = "StyleEmpty";
    public const string PassValueIncorrect = "PassValueIncorrect";
    public const string ReviewFields = "ReviewFields";
    public const string EditRespirator = "EditRespirator";
    public const string EditRespiratorBody = "EditRespiratorBody";

}
