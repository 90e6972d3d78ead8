using Domain.Entities.Permissions;

namespace Domain.Models.Organization
{
    /// <summary>
    /// A new top-level organization and the first person invited to it, with the role they get.
    /// </summary>
    public class OrganizationCreateModel
    {
        public string Name { get; set; } = "";
        public string Email { get; set; } = "";
        public RoleType Role { get; set; }
    }
}
