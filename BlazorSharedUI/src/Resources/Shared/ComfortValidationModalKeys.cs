/*
 * Defines string constants for the comfort validation modal: two body paragraphs and the three
 * answers it can record, yes, no and not recorded.
 */
namespace BlazorSharedUI.Resources.Shared;
public class ComfortValidationModalKeys
{
    public const string ComfortValidationBody1 = "ComfortValidationBody1";
    public const string ComfortValidationBody2 = "ComfortValidationBody2";
    public const string ComfortValidationYes = "ComfortValidationYes";
    public const string ComfortValidationNo = "ComfortValidationNo";
    public const string ComfortValidationNotRecorded = "ComfortValidationNotRecorded";
}
