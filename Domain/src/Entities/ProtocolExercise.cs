/*
 * One step of a protocol, linked by ProtocolId, with its name, mask sample value, exclude flag,
 * animation key, description and an Order value for sequencing within the protocol.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    internal class ProtocolExercise : _BaseEntity
    {
        public ProtocolExercise()
        {

        }


        public string Name { get; set; } = default!;
        public int MaskSample { get; set; }
        public bool Exclude { get; set; }
        public string AnimationKey { get; set; } = default!;
        public string Description { get; set; }


        public int ProtocolId { get; set; }

        public int Order { get; set; }
    }
}
