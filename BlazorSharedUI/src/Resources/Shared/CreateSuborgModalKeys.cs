/*
 * Holds string constants for the sub-organization form: the name, prompt, description, admin and
 * logo labels, and the message for an empty name.
 */
namespace BlazorSharedUI.Resources.Shared;
public class CreateSuborgModalKeys
{
    public const string SubOrgName = "SubOrgName";
    public const string Prompt = "Prompt";
    public const string Description = "Description";
    public const string AdminLabel = "Admin";
    public const string LogoLabel = "Logo";
    public const string SubOrgEmptyErrorMessage = "SubOrgEmptyErrorMessage";
}
