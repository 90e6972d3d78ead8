/*
 * Date-added and last-active constants whose values contain spaces.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class UsersTableKeys
    {
        public const string DateAdded = "Date Added";
        public const string LastActive = "Last Active";
    }
}
