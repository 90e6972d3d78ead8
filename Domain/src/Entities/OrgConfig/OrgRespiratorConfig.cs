/*
 * Pairs an organization id with a respirator id, without the base-entity fields.
 */
namespace Domain.Entities.OrgConfig
{
    internal class OrgRespiratorConfig
    {
        public OrgRespiratorConfig() { }
        public int OrgId { get; set; }
        public int RespiratorId { get; set; }
    }
}
