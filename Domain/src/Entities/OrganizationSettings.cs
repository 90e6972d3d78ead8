/*
 * Holds an organization's optional region, protocol and respirator choices, each a nullable id
 * tied by a foreign-key attribute to its navigation, so any of them may be left unset.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    internal class OrganizationSettings : _BaseEntity
    {
        public OrganizationSettings()
        {
        }

        public int OrganizationId { get; set; }

        public int? RegionId { get; set; }
        [ForeignKey("RegionId")]
        public Region? Region { get; set; }

        public int? ProtocolId { get; set; }
        [ForeignKey("ProtocolId")]
        public Protocol? Protocol { get; set; }

        public int? RespiratorId { get; set; }
        [ForeignKey("RespiratorId")]
        public Respirator? Respirator { get; set; }


    }
}
