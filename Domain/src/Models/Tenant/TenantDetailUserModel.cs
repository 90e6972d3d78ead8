namespace Domain.Models.Tenant
{
    /// <summary>
    /// A user of a tenant's top organization, with the role and date of their membership.
    /// </summary>
    public class TenantDetailUserModel
    {
        public int Id { get; set; }
        public string Email { get; set; } = "";
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        public string Role { get; set; } = "";
        public DateTimeOffset DateAdded { get; set; }
        public DateTimeOffset? LastActive { get; set; }
    }
}
