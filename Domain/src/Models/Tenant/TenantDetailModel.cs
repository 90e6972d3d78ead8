/*
 * Details one tenant: its top organization with id, name, creation time and member count, plus
 * sub-organization summaries and users. The lists start empty; TopOrg has no initializer.
 */
using Domain.Models.Organization;

namespace Domain.Models.Tenant
{
    public class TenantDetailModel
    {
        public TenantDetailOrgModel TopOrg { get; set; }

        public List<SuborgSummaryModel> SubOrgs { get; set; } = new List<SuborgSummaryModel>();
        public List<TenantDetailUserModel> Users { get; set; } = new List<TenantDetailUserModel>();

    }

    public class TenantDetailOrgModel
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public DateTimeOffset Created { get; set; }
        public int Members { get; set; }
    }
}
