/*
 * Pairs a user with a role, optionally scoped to an organization, under a context kind whose only
 * declared value is Permission. A null OrganizationId leaves that role without an organization.
 */
using Domain.Entities.Permissions;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities.Membership
{
    public enum UserContextType
    {
        Permission
    }

    internal class UserContext : _BaseEntity
    {
        public UserContext()
        {

        }

        public UserContextType ContextType { get; set; }
        public int UserId { get; set; }
        [ForeignKey("UserId")]
        public User User { get; set; }
        public RoleType Role { get; set; }
        public int? OrganizationId { get; set; }
        [ForeignKey("OrganizationId")]
        public Organization? Organization { get; set; }
    }
}
