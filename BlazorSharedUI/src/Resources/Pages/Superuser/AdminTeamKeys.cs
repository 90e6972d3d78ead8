/*
 * Text constants for the superuser team page: title, user search, adding a member and email
 * errors.
 */
namespace BlazorSharedUI.Resources.Pages.Superuser
{
    public class AdminTeamKeys
    {
        public const string Team = "Melnelix Team";
        public const string SearchForUsers = "Search for users";
        public const string AddTeamMember = "Add team member";
        public const string EmailError = "EmailError";
    }
}
