/*
 * Maps one daily-check record from an imported database; deserialization throws unless both
 * SerialNumber and Date keys are present.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Domain.Models.Imports
{
    public class MfdbDaily
    {
        ///<summary>
        /// #Type
        /// </summary>
        [JsonPropertyName("#Type")]
        public string AccufitType { get; set; } = "MaskFit.Models.Database.Daily";
        [JsonRequired]
        public string SerialNumber { get; set; } = string.Empty;
        /// <summary>
        /// Kept as the raw source string, so any date parsing and format checking happens wherever
        /// it is consumed.
        /// </summary>
        [JsonRequired]
        public string Date { get; set; } = string.Empty;
        /// <summary>
        /// Missing numeric or flag keys deserialize to 0 or false, indistinguishable from a real
        /// zero or failed check.
        /// </summary>
        public double Particle { get; set; }
        public double Zero { get; set; }
        public double MaximumFitFactor { get; set; }
        public double Ambient { get; set; }
        public double Sample { get; set; }
        public double MinimumFitFactor { get; set; }
        public string DbInfo { get; set; }
        public string Future1 { get; set; }
        public string Future2 { get; set; }
        public bool N95Compliant { get; set; }
        public bool Pass { get; set; }
    }
}
