/*
 * Holds string constants for managing a custom attribute: its heading and message, optional and
 * required labels, and lowercase min and max.
 */
namespace BlazorSharedUI.Resources.Shared;
public class ManageCustomFieldModalKeys
{
    public const string CustomAttribute = "CustomAttribute";
    public const string AttributeMessage = "AttributeMessage";
    public const string Optional = "Optional";
    public const string RequiredPeople = "RequiredPeople";
    public const string Min = "min";
    public const string Max = "max";

}
