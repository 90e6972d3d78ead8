/*
 * Text constants for pending invitations; the Email member holds the value "Name".
 */
namespace BlazorSharedUI.Resources.Components
{
    public class PendingTeamMemberTableKeys
    {
        public const string Email = "Name";
        public const string InviteDate = "Invite Date";
        public const string Expired = "Expired";
    }
}
