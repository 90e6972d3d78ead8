/*
 * Links a protocol to a region, each by a required id with its navigation, so one protocol can be
 * listed for many regions and the reverse.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{


    internal class ProtocolRegion : _BaseEntity
    {
        public ProtocolRegion()
        {

        }

        public int ProtocolId { get; set; }
        [ForeignKey("ProtocolId")]
        public Protocol Protocol { get; set; } = default!;
        public int RegionId { get; set; }
        [ForeignKey("RegionId")]
        public Region Region { get; set; } = default!;


    }
}
