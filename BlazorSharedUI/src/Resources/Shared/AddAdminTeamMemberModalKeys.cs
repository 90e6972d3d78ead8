/*
 * Holds the title and invite instruction keys for adding an admin team member.
 */
namespace BlazorSharedUI.Resources.Shared;
public class AddAdminTeamMemberModalKeys
{
    public const string AddTeamMember = "AddTeamMember";
    public const string EnterDetailsInvite = "EnterDetailsInvite";
}
