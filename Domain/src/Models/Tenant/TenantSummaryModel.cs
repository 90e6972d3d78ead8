/*
 * Tenant summary: id, name, creation time, user count, and a Membership label with a fixed
 * default.
 */
namespace Domain.Models.Tenant
{
    public class TenantSummaryModel
    {
        public int Id { get; set; }
        public string? Name { get; set; }
        public string Membership { get; set; } = "Cloud Pro";
        public DateTimeOffset? Created { get; set; }
        public int Users { get; set; }
    }
}
