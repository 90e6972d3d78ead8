/*
 * Mirrors the top-level JSON of an imported database: a type tag stored under the "#Type" key, a
 * name, a read-only flag and one list per record kind.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Domain.Models.Imports
{
    public class Mfdb
    {
        ///<summary>
        /// Type
        /// </summary>
        [JsonPropertyName("#Type")]
        public string AccufitType { get; set; } = "MaskFit.Models.Database.Database";
        public string DatabaseName { get; set; } = "";
        public bool ReadOnly { get; set; }
        /// <summary>
        /// JsonRequired makes deserialization throw when the key is absent, despite the empty-list
        /// initializer.
        /// </summary>
        [JsonRequired]
        public List<MfdbPerson> People_Data { get; set; } = new List<MfdbPerson>();
        [JsonRequired]
        public List<MfdbFitTest> FitTest_Data { get; set; } = new List<MfdbFitTest>();
        /// <summary>
        /// No initializer, so a missing key leaves this and the lists below null.
        /// </summary>
        public List<MfdbRespirator> Respirator_Data { get; set; }
        public List<MfdbProtocol> Protocol_Data { get; set; }
        public List<MfdbDaily> Daily_Data { get; set; }
        public List<object> Custom_Data { get; set; }
    }
}
