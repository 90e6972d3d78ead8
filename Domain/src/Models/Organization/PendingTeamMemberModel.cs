/*
 * Pending invite by invite link id, with role, creation date, email (empty by default) and a
 * stored, not computed, Expired flag.
 */
using Domain.Entities.Permissions;
using System;

namespace Domain.Models.Organization
{
    public class PendingTeamMemberModel
    {
        public int InviteLinkId { get; set;}
        public RoleType Role { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public string Email { get; set; } = "";

        public bool Expired { get; set; }
    }
}
