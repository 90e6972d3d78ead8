/*
 * Has the same two keys and values as the admin variant, for the team member modal.
 */
namespace BlazorSharedUI.Resources.Shared;
public class AddTeamMemberModalKeys
{
    public const string AddTeamMember = "AddTeamMember";
    public const string EnterDetailsInvite = "EnterDetailsInvite";
}
