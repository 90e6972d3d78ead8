/*
 * Tenant creation input: a name (empty by default) and TopLevelOrgId, which is a public field
 * rather than a property.
 */
namespace Domain.Models.Tenant
{
    public class TenantCreateModel
    {
        public int TopLevelOrgId;
        public string Name { get; set; } = string.Empty;
    }
}
