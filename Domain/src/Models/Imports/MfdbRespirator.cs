/*
 * Maps one respirator record from an imported database, where Model is the only required key.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Domain.Models.Imports
{
    public class MfdbRespirator
    {

        ///<summary>
        /// Type
        /// </summary>
        [JsonPropertyName("#Type")]
        public string AccufitType { get; set; } = "MaskFit.Models.Database.Respirator";
        /// <summary>
        /// Not required, so a missing key leaves the empty-string default rather than failing the
        /// load.
        /// </summary>
        public string Manufacturer { get; set; } = string.Empty;
        [JsonRequired]
        public string Model { get; set; } = string.Empty;
        public string? MaskStyle { get; set; }
        public string? Description { get; set; }
        /// <summary>
        /// An absent Class reads as false, while the nullable flags and strings stay null.
        /// </summary>
        public bool Class { get; set; }
        public string? Approval { get; set; }
        public double? FitFactorPassLevel { get; set; }
        public string? DbInfo { get; set; }
        public bool? AutoDescription { get; set; }
        public string? Future2 { get; set; }
    }


}
