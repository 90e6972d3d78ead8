using Domain.Entities.Permissions;

namespace Domain.Models.InviteLink
{
    /// <summary>
    /// An invite to send. InviteType picks the e-mail ("NewCustomer", "Superuser"...); an
    /// empty one invites a team member of OrgId.
    /// </summary>
    public class InviteLinkCreateModel
    {
        public int OrgId { get; set; }
        public RoleType Role { get; set; }
        public string Email { get; set; } = "";
        public string? Name { get; set; }
        public string? InviteType { get; set; }
    }
}
