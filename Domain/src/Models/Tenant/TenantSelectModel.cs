/*
 * Tenant entry with an optional top-level organization id and name, its organizations (an empty
 * list by default) and an optional current organization.
 */
using System.Collections.Generic;

namespace Domain.Models.Tenant
{
    public class TenantSelectModel
    {
        public int Id { get; set; }
        public int? TopLevelOrgId { get; set; }
        public string? Name { get; set; }

        public List<Organization.OrganizationSelectModel> Organizations { get; set; } = new List<Organization.OrganizationSelectModel>();
        public Organization.OrganizationSelectModel? CurrentOrganization { get; set; }
    }
}
