/*
 * Holds the single string constant for the organizations list heading.
 */
namespace BlazorSharedUI.Resources.Pages;
public class OrganizationsListKeys
{
    public const string Organizations = "Organizations";
}
