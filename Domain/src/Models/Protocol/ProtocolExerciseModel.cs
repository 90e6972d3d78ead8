/*
 * One exercise of a protocol, linked by ProtocolId and positioned by Order, with a mask sample, an
 * Exclude flag (false by default) and an optional tenant id.
 */
using System;

namespace Domain.Models.Protocol
{
    public class ProtocolExerciseModel
    {
        public int Id { get; set; }
        public string? Name { get; set; }
        public int MaskSample { get; set; }
        public Boolean Exclude { get; set; } = false;
        public string? AnimationKey { get; set; }
        public string? Description { get; set; }
        public int ProtocolId { get; set; }
        public int Order { get; set; }
        public int? _tenantId { get; set; }
    }
}
