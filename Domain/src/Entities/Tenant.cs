/*
 * Maps a string TenantId to its top-level organization through TopLevelOrgId, with its own Id and
 * no base-entity dates.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    internal class Tenant
    {
        public Tenant()
        {

        }

        public int Id { get; set; }
        public string? TenantId { get; set; }
        public int TopLevelOrgId { get; set; }
        [ForeignKey("TopLevelOrgId")]
        public Organization TopLevelOrg { get; set; }
    }
}
