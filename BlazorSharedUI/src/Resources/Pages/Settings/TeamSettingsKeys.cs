/*
 * Text constants for team settings: adding members, member dates, team and pending-invitation
 * headings, email errors and a missing-organization notice.
 */
namespace BlazorSharedUI.Resources.Pages.Settings
{
    public class TeamSettingsKeys
    {
        public const string AddTeamMember = "Add Team Member";
        public const string DateAdded = "Date Added";
        public const string LastActive = "Last Active";
        public const string OrganizationID = "Organization ID Not Found";
        public const string TeamMembers = "Team Members";
        public const string PendingInvites = "Pending Invitations";
        public const string EmailError = "EmailError";
    }
}
