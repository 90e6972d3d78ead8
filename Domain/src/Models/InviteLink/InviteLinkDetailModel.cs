/*
 * Describes one invite link: the link text, the role it grants, creation time, invited email,
 * organization, whether it was consumed, and an optional user id.
 */
using Domain.Entities.Permissions;
using System;

namespace Domain.Models.InviteLink
{
    public class InviteLinkDetailModel
    {
        public string Link { get; set; }
        public RoleType Role { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public string Email { get; set; }
        public int OrgID { get; set; }
        public bool IsConsumed { get; set; }
        public int? UserID { get; set; } 
    }
}
