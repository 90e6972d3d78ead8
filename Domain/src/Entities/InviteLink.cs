using Domain.Entities.Permissions;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    /// <summary>
    /// Consumed invites stay in the table with IsConsumed set rather than being removed.
    /// </summary>
    internal class InviteLink : _BaseEntity
    {
        public InviteLink()
        {
        }
        public string Link { get; set; } = default!;
        public RoleType Role { get; set; }
        public string? Email { get; set; }
        public int OrgID { get; set; }
        [ForeignKey("OrgID")]
        public Organization Org { get; set; } = default!;
        public bool IsConsumed { get; set; }
        // The userID can be null due to the fact the invite can be an invitation to sign up
        public int? UserID { get; set; }
        /// <summary>
        /// InviteType is free text defaulting to "User", not an enum, so new values need no schema
        /// change.
        /// </summary>
        public string InviteType { get; set; } = "User";
        [ForeignKey("UserID")]
        internal User User { get; set; } = default!;
    }
}
