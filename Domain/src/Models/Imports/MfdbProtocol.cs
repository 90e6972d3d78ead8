/*
 * Maps one protocol record from an imported database: a required name, optional region and model,
 * timing values, flags, and twelve numbered slots each for exercise names, mask sample values and
 * exclude flags.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Domain.Models.Imports
{
    public class MfdbProtocol
    {

        ///<summary>
        /// Type
        /// </summary>
        [JsonPropertyName("#Type")]
        public string AccufitType { get; set; } = "MaskFit.Models.Database.Protocol";
        /// <summary>
        /// The only required key; deserialization throws without it, though an empty string is
        /// accepted.
        /// </summary>
        [JsonRequired]
        public string ProtocolName { get; set; } = string.Empty;
        public string? RegionName { get; set; }
        /// <summary>
        /// Every setting below is nullable, so a missing key stays null and can be told apart from
        /// an explicit 0 or false, unlike the plain values in MfdbDaily.
        /// </summary>
        public double? AmbientPurge { get; set; }
        public double? AmbientSample { get; set; }
        public double? MaskPurge { get; set; }
        public string? Model { get; set; }
        public int? Period { get; set; }
        /// <summary>
        /// Null when absent rather than false, so a consumer must choose the default.
        /// </summary>
        public bool? EndOnExFitFactorFail { get; set; }
        public int? Algorithm { get; set; }
        /// <summary>
        /// Twelve fixed slots; a source key past Exercise12 has no property and is skipped under
        /// default settings, and unused slots stay null.
        /// </summary>
        public string? Exercise1 { get; set; }
        public string? Exercise2 { get; set; }
        public string? Exercise3 { get; set; }
        public string? Exercise4 { get; set; }
        public string? Exercise5 { get; set; }
        public string? Exercise6 { get; set; }
        public string? Exercise7 { get; set; }
        public string? Exercise8 { get; set; }
        public string? Exercise9 { get; set; }
        public string? Exercise10 { get; set; }
        public string? Exercise11 { get; set; }
        public string? Exercise12 { get; set; }
        public double? MaskSample1 { get; set; }
        public double? MaskSample2 { get; set; }
        public double? MaskSample3 { get; set; }
        public double? MaskSample4 { get; set; }
        public double? MaskSample5 { get; set; }
        public double? MaskSample6 { get; set; }
        public double? MaskSample7 { get; set; }
        public double? MaskSample8 { get; set; }
        public double? MaskSample9 { get; set; }
        public double? MaskSample10 { get; set; }
        public double? MaskSample11 { get; set; }
        public double? MaskSample12 { get; set; }
        /// <summary>
        /// Exclude flags share the 1 to 12 numbering with the exercise and sample slots above;
        /// nothing here checks that the three sets agree.
        /// </summary>
        public bool? Exclude1 { get; set; }
        public bool? Exclude2 { get; set; }
        public bool? Exclude3 { get; set; }
        public bool? Exclude4 { get; set; }
        public bool? Exclude5 { get; set; }
        public bool? Exclude6 { get; set; }
        public bool? Exclude7 { get; set; }
        public bool? Exclude8 { get; set; }
        public bool? Exclude9 { get; set; }
        public bool? Exclude10 { get; set; }
        public bool? Exclude11 { get; set; }
        public bool? Exclude12 { get; set; }
    }


}
