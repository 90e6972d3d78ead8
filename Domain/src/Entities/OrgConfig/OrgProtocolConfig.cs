/*
 * Pairs an organization id with a protocol id, without the base-entity fields.
 */
namespace Domain.Entities.OrgConfig
{
    internal class OrgProtocolConfig
    {
        public OrgProtocolConfig()
        {

        }
        public int OrgId { get; set; }
        public int ProtocolId { get; set; }
    }
}
