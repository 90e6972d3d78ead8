/*
 * Holds one set of daily readings tied to a serial number and maps it to JSON. A fixed "#Type" tag
 * is written beside the fields, and Date is written as "yyyy-MM-dd HH:mm:ss". DateEpoch shows Date
 * as Unix milliseconds and stays out of JSON. It converts in both directions through Date, which
 * is its only storage.
 */
using System;
using Newtonsoft.Json;

namespace DBManFitTest
{
    public class Daily : ICloneable
    {
        [JsonProperty(PropertyName = "#Type")]
        public string type { get { return "MaskFit.Models.Database.Daily"; } }

        public string SerialNumber { get; set; }

        [JsonIgnore]
        public long DateEpoch
        {
            // A null Date gives 0. The setter stores Kind Unspecified holding the UTC clock, and
            // the getter reads Unspecified as UTC, so the two round-trip: setting 0 stores the
            // epoch instant and reading gives 0 again.
            get
            {
                if (Date != null)
                    return new DateTimeOffset(((DateTime)Date).Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind((DateTime)Date, DateTimeKind.Utc) : (DateTime)Date).ToUnixTimeMilliseconds();

                return 0;
            }
            set
            {
                Date = DateTimeOffset.FromUnixTimeMilliseconds(value).DateTime;
            }
        }
        [JsonConverter(typeof(DateTimeConverter_yMdHms))]
        public DateTime? Date { get; set; }

        public float Particle { get; set; }

        public decimal? Zero { get; set; }

        public decimal? MaximumFitFactor { get; set; }

        public decimal? Ambient { get; set; }

        public decimal? Sample { get; set; }

        public decimal? MinimumFitFactor { get; set; }

        public string DbInfo { get; set; }

        public string Future1 { get; set; }

        public string Future2 { get; set; }
        public bool N95Compliant { get; set; }
        public bool? Pass { get; set; }

        /// <summary>
        /// MemberwiseClone gives an independent copy here, since every field is a value type or a
        /// string.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

}
