/*
 * Maps one person record from an imported database; IdNumber is the only required key, and the
 * other details, custom label and data pairs and dates stay null when absent.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Domain.Models.Imports
{
    public class MfdbPerson
    {
        ///<summary>
        /// Type
        /// </summary>
        [JsonPropertyName("#Type")]
        public string AccufitType { get; set; } = "MaskFit.Models.Database.People";
        [JsonRequired]
        public string IdNumber { get; set; } = string.Empty;
        public string? FirstName { get; set; }
        public string? MiddleName { get; set; }
        public string? LastName { get; set; }
        public string? Respirator { get; set; }
        public string? MaskSize { get; set; }
        public string? Company { get; set; }
        /// <summary>
        /// Non-nullable, so an absent key reads as false, unlike the nullable Inactive flag.
        /// </summary>
        public bool MedicalClearance { get; set; }
        public string? Location { get; set; }
        public string? PeopleNote { get; set; }
        public string? Custom1Label { get; set; }
        public string? Custom1Data { get; set; }
        public string? Custom2Label { get; set; }
        public string? Custom2Data { get; set; }
        public string? Custom3Label { get; set; }
        public string? Custom3Data { get; set; }
        public string? Custom4Label { get; set; }
        public string? Custom4Data { get; set; }

        // This property is added so that people can be added to the report easily
        [JsonIgnore]
        public int RespiratorId;
        public bool? Inactive { get; set; }
        public string? TestDate { get; set; }
        public string? DueDate { get; set; }
    }
}
