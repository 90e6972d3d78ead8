/*
 * Describes a protocol: purge and sample settings, exercises, algorithm, testing period, an
 * end-on-exercise-failure flag (false by default) and an optional tenant id.
 */
using System.Collections.Generic;
using Domain.Entities;

namespace Domain.Models.Protocol
{
    public class ProtocolModel
    {
        public int Id { get; set; }
        public string? Name { get; set; }
        public int AmbientPurge { get; set; }
        public int AmbientSample { get; set; }
        public int MaskPurge { get; set; }
        public List<ProtocolExerciseModel>? Exercises { get; set; }
        public ProtocolAlgorithm Algorithm { get; set; }
        public int TestingPeriod { get; set; }
        public Boolean EndOnExerciseFail { get; set; } = false;
        public int? _tenantId { get; set; }
        /// <summary>
        /// True exactly when _tenantId has a value, so 7 gives true and null gives false.
        /// </summary>
        public Boolean Custom {
            get{
                return _tenantId.HasValue;
            }        
        }

    }
}
