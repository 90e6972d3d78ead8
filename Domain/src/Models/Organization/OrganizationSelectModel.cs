/*
 * Id and optional name of an organization, as listed by TenantSelectModel.
 */
namespace Domain.Models.Organization
{
    public class OrganizationSelectModel
    {
        public int Id { get; set; }
        public string? Name { get; set; }
    }
}
