/*
 * Declares no constants at all; the class is empty and holds no keys.
 */
namespace BlazorSharedUI.Resources.Shared;
public class SingleTextInputModalKeys
{
}
