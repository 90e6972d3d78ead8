/*
 * Maps one flat fit test record from an imported database, repeating the person, respirator and
 * protocol details alongside the results. Per-exercise data sits in fixed properties numbered 1 to
 * 12 rather than in lists. System.Text.Json throws during deserialization when any of the six
 * JsonRequired keys is missing: IdNumber, Manufacturer, Model, ProtocolName, SerialNumber and
 * TestDate.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Domain.Models.Imports
{
    public class MfdbFitTest
    {

        ///<summary>
        /// Type
        /// </summary>
        [JsonPropertyName("#Type")]
        public string AccufitType { get; set; } = "MaskFit.Models.Database.FitTest";
        /// <summary>
        /// JsonRequired checks only that the key is present, so an empty string still passes.
        /// </summary>
        [JsonRequired]
        public string IdNumber { get; set; } = string.Empty;
        public string? FirstName { get; set; }
        public string? MiddleName { get; set; }
        public string? LastName { get; set; }
        public string? Company { get; set; }
        public string? Location { get; set; }
        public string? PeopleNote { get; set; }
        /// <summary>
        /// Four label and data pairs, each a separate nullable string, so a record may carry a
        /// label without data or the reverse.
        /// </summary>
        public string? Custom1Label { get; set; }
        public string? Custom1Data { get; set; }
        public string? Custom2Label { get; set; }
        public string? Custom2Data { get; set; }
        public string? Custom3Label { get; set; }
        public string? Custom3Data { get; set; }
        public string? Custom4Label { get; set; }
        public string? Custom4Data { get; set; }
        /// <summary>
        /// Required here, while MfdbRespirator leaves Manufacturer optional.
        /// </summary>
        [JsonRequired]
        public string Manufacturer { get; set; } = string.Empty;
        [JsonRequired]
        public string Model { get; set; } = string.Empty;
        public string? Operator { get; set; }
        public string? MaskStyle { get; set; }
        public string? MaskSize { get; set; }
        public string? Approval { get; set; }
        /// <summary>
        /// Nullable, so an absent pass level stays null instead of reading as 0.
        /// </summary>
        public double? FitFactorPassLevel { get; set; }
        public string? Description { get; set; }
        /// <summary>
        /// Non-nullable bool, so an absent key reads as false.
        /// </summary>
        public bool Class { get; set; }
        public string? ProtocolModel { get; set; }
        [JsonRequired]
        public string ProtocolName { get; set; } = string.Empty;
        /// <summary>
        /// Protocol timing and settings repeated on the test; nullable so absent values stay null.
        /// </summary>
        public double? AmbientPurge { get; set; }
        public double? AmbientSample { get; set; }
        public double? MaskPurge { get; set; }
        public int? Period { get; set; }
        public int? Algorithm { get; set; }
        /// <summary>
        /// Exercise slots 1 to 12; a source key past Exercise12 has no property and is skipped
        /// under the default deserializer settings.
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
        /// <summary>
        /// Nullable per-slot values, like Exclude1 to Exclude12 below, so unused slots can stay
        /// null.
        /// </summary>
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
        [JsonRequired]
        public string SerialNumber { get; set; } = string.Empty;
        /// <summary>
        /// Required but held as text; TestTime and DueDate are also strings with no initializer, so
        /// they are null when absent.
        /// </summary>
        [JsonRequired]
        public string TestDate { get; set; } = string.Empty;
        public string TestTime { get; set; }
        public string DueDate { get; set; }
        /// <summary>
        /// Unlike the nullable protocol slots, fit factors and pass flags are plain values: a
        /// missing FitFactorN reads as 0 and PassN as false.
        /// </summary>
        public double FitFactor1 { get; set; }
        public double FitFactor2 { get; set; }
        public double FitFactor3 { get; set; }
        public double FitFactor4 { get; set; }
        public double FitFactor5 { get; set; }
        public double FitFactor6 { get; set; }
        public double FitFactor7 { get; set; }
        public double FitFactor8 { get; set; }
        public double FitFactor9 { get; set; }
        public double FitFactor10 { get; set; }
        public double FitFactor11 { get; set; }
        public double FitFactor12 { get; set; }
        public bool Pass1 { get; set; }
        public bool Pass2 { get; set; }
        public bool Pass3 { get; set; }
        public bool Pass4 { get; set; }
        public bool Pass5 { get; set; }
        public bool Pass6 { get; set; }
        public bool Pass7 { get; set; }
        public bool Pass8 { get; set; }
        public bool Pass9 { get; set; }
        public bool Pass10 { get; set; }
        public bool Pass11 { get; set; }
        public bool Pass12 { get; set; }
        /// <summary>
        /// Summary values default to 0 and false when their keys are absent.
        /// </summary>
        public double AverageAmbient { get; set; }
        public double OverallFitFactor { get; set; }
        public bool OverallPass { get; set; }
    }


}
