/*
 * Text constants for team members; DateAdded holds "DateAdded" without a space, unlike
 * UsersTableKeys.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class TeamMemberTableKeys
    {
        public const string LastActive = "Last Active";
        public const string DateAdded = "DateAdded";
        public const string SearchUser = "Search For Users";
        public const string AddTeamMember = "Add Team Member";
    }
}
