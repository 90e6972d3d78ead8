/*
 * Holds string constants for confirming a person's deletion on the people page.
 */
namespace BlazorSharedUI.Resources.Pages;
public class PeopleKeys
{
    public const string DeletePerson = "Delete Person";
    public const string AreYouSure = "Are you sure?";
}
