/*
 * Models one fit test record for JSON exchange and data binding. It holds the person, the mask,
 * the protocol and up to twelve exercise slots, and each slot has an exercise name, mask sample,
 * exclude flag, fit factor and pass flag. The numbered slot properties are views onto five private
 * twelve-element arrays, so index N-1 backs every property numbered N. IsSelected raises
 * PropertyChanged for binding and stays out of JSON. The epoch properties convert TestDate and
 * DueDate to and from Unix milliseconds, and three IsoDateTimeConverter subclasses fix the text
 * form of each date field.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DBManFitTest
{
    public class FitTest : ICloneable, INotifyPropertyChanged
    {
        [JsonIgnore]
        private bool _IsSelected = false;

        [JsonIgnore]
        public bool IsSelected
        {
            get { return _IsSelected; }
            // The event fires on every set, even when the value is unchanged.
            set { _IsSelected = value; OnChanged("IsSelected"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given property name; with no subscribers nothing
        /// happens.
        /// </summary>
        private void OnChanged(string prop)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Being get-only, this tag is always written under the "#Type" key with the same text, and
        /// JSON input cannot change it.
        /// </summary>
        [JsonProperty(PropertyName = "#Type")]
        public string type { get { return "MaskFit.Models.Database.FitTest"; } }

        [DisplayName("First")]
        public string FirstName { get; set; }
        [DisplayName("Middle")]
        public string MiddleName { get; set; }
        [DisplayName("Last")]
        public string LastName { get; set; }
        [DisplayName("ID")]
        public string IdNumber { get; set; }
        [DisplayName("Organization")]
        public string Company { get; set; }
        [DisplayName("Location")]
        public string Location { get; set; }
        public string PeopleNote { get; set; }
        public string Custom1Label { get; set; }
        public string Custom1Data { get; set; }
        public string Custom2Label { get; set; }
        public string Custom2Data { get; set; }
        public string Custom3Label { get; set; }
        public string Custom3Data { get; set; }
        public string Custom4Label { get; set; }
        public string Custom4Data { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        [DisplayName("Mask Style")]
        public string MaskStyle { get; set; }
        public string Approval { get; set; }
        public float? FitFactorPassLevel { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Left out of JSON output when null; the other nullable properties here carry no such
        /// setting.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? Class { get; set; }
        [DisplayName("Protocol")]
        public string ProtocolName { get; set; }
        public string ProtocolModel { get; set; }
        public int? AmbientPurge { get; set; }
        public int? AmbientSample { get; set; }
        public int? MaskPurge { get; set; }





        /// <summary>
        /// Each numbered property reads and writes one element of the backing arrays, Exercise1 at
        /// index 0 through Exercise12 at index 11. An exercise getter returns null until its slot
        /// is set, and setting null stores "", so reading after a null set gives an empty string.
        /// </summary>
        public string Exercise1 { get { return _exercises[0]; } set { _exercises[0] = value ?? ""; } }
        /// <summary>
        /// Nullable only on the surface: a null set stores 0 or false, and these getters never
        /// return null, so MaskSample1 = null reads back as 0 and Exclude1 = null reads back as
        /// false.
        /// </summary>
        public int? MaskSample1 { get { return _maskSamples[0]; } set { _maskSamples[0] = value.GetValueOrDefault(); } }
        public bool? Exclude1 { get { return _excludes[0]; } set { _excludes[0] = value.GetValueOrDefault(); } }

        public string Exercise2 { get { return _exercises[1]; } set { _exercises[1] = value ?? ""; } }
        public int? MaskSample2 { get { return _maskSamples[1]; } set { _maskSamples[1] = value.GetValueOrDefault(); } }
        public bool? Exclude2 { get { return _excludes[1]; } set { _excludes[1] = value.GetValueOrDefault(); } }

        public string Exercise3 { get { return _exercises[2]; } set { _exercises[2] = value ?? ""; } }
        public int? MaskSample3 { get { return _maskSamples[2]; } set { _maskSamples[2] = value.GetValueOrDefault(); } }
        public bool? Exclude3 { get { return _excludes[2]; } set { _excludes[2] = value.GetValueOrDefault(); } }

        public string Exercise4 { get { return _exercises[3]; } set { _exercises[3] = value ?? ""; } }
        public int? MaskSample4 { get { return _maskSamples[3]; } set { _maskSamples[3] = value.GetValueOrDefault(); } }
        public bool? Exclude4 { get { return _excludes[3]; } set { _excludes[3] = value.GetValueOrDefault(); } }

        public string Exercise5 { get { return _exercises[4]; } set { _exercises[4] = value ?? ""; } }
        public int? MaskSample5 { get { return _maskSamples[4]; } set { _maskSamples[4] = value.GetValueOrDefault(); } }
        public bool? Exclude5 { get { return _excludes[4]; } set { _excludes[4] = value.GetValueOrDefault(); } }

        public string Exercise6 { get { return _exercises[5]; } set { _exercises[5] = value ?? ""; } }
        public int? MaskSample6 { get { return _maskSamples[5]; } set { _maskSamples[5] = value.GetValueOrDefault(); } }
        public bool? Exclude6 { get { return _excludes[5]; } set { _excludes[5] = value.GetValueOrDefault(); } }

        public string Exercise7 { get { return _exercises[6]; } set { _exercises[6] = value ?? ""; } }
        public int? MaskSample7 { get { return _maskSamples[6]; } set { _maskSamples[6] = value.GetValueOrDefault(); } }
        public bool? Exclude7 { get { return _excludes[6]; } set { _excludes[6] = value.GetValueOrDefault(); } }

        public string Exercise8 { get { return _exercises[7]; } set { _exercises[7] = value ?? ""; } }
        public int? MaskSample8 { get { return _maskSamples[7]; } set { _maskSamples[7] = value.GetValueOrDefault(); } }
        public bool? Exclude8 { get { return _excludes[7]; } set { _excludes[7] = value.GetValueOrDefault(); } }

        public string Exercise9 { get { return _exercises[8]; } set { _exercises[8] = value ?? ""; } }
        public int? MaskSample9 { get { return _maskSamples[8]; } set { _maskSamples[8] = value.GetValueOrDefault(); } }
        public bool? Exclude9 { get { return _excludes[8]; } set { _excludes[8] = value.GetValueOrDefault(); } }

        public string Exercise10 { get { return _exercises[9]; } set { _exercises[9] = value ?? ""; } }
        public int? MaskSample10 { get { return _maskSamples[9]; } set { _maskSamples[9] = value.GetValueOrDefault(); } }
        public bool? Exclude10 { get { return _excludes[9]; } set { _excludes[9] = value.GetValueOrDefault(); } }

        public string Exercise11 { get { return _exercises[10]; } set { _exercises[10] = value ?? ""; } }
        public int? MaskSample11 { get { return _maskSamples[10]; } set { _maskSamples[10] = value.GetValueOrDefault(); } }
        public bool? Exclude11 { get { return _excludes[10]; } set { _excludes[10] = value.GetValueOrDefault(); } }

        public string Exercise12 { get { return _exercises[11]; } set { _exercises[11] = value ?? ""; } }
        public int? MaskSample12 { get { return _maskSamples[11]; } set { _maskSamples[11] = value.GetValueOrDefault(); } }
        public bool? Exclude12 { get { return _excludes[11]; } set { _excludes[11] = value.GetValueOrDefault(); } }

        public int? Period { get; set; }
        /// <summary>
        /// As with the slot properties, a null Algorithm is stored as 0 and read back as 0.
        /// </summary>
        public int? Algorithm { get { return _algorithm; } set { _algorithm = value.GetValueOrDefault(); } }
        [JsonIgnore]
        public long TestDateEpoch
        {
            // The DateTime Kind decides the offset. A Kind of Unspecified is read as the UTC clock,
            // as the setter stores it; Local is converted.
            get
            {
                // A null TestDate gives 0.
                if (TestDate != null)
                    return new DateTimeOffset(((DateTime)TestDate).Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind((DateTime)TestDate, DateTimeKind.Utc) : (DateTime)TestDate).ToUnixTimeMilliseconds();

                return 0;
            }
            set
            {
                // The result has Kind Utc and holds the UTC clock value.
                TestDate = DateTimeOffset.FromUnixTimeMilliseconds(value).UtcDateTime;
            }
        }
        /// <summary>
        /// Converts the same way as TestDateEpoch. Its setter stores Kind Unspecified holding the
        /// UTC clock, which the getter's Unspecified rule reads back as UTC, so setting and then
        /// getting returns the same number.
        /// </summary>
        [JsonIgnore]
        public long DueDateEpoch
        {
            get
            {
                if (DueDate != null)
                    return new DateTimeOffset(((DateTime)DueDate).Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind((DateTime)DueDate, DateTimeKind.Utc) : (DateTime)DueDate).ToUnixTimeMilliseconds();

                return 0;
            }
            set
            {
                DueDate = DateTimeOffset.FromUnixTimeMilliseconds(value).DateTime;
            }
        }
        /// <summary>
        /// Written as "yyyy-MM-dd HH:mm:ss", so any fraction of a second is not written.
        /// </summary>
        [JsonConverter(typeof(DateTimeConverter_yMdHms))]
        [DisplayName("Test Date")]
        public DateTime? TestDate { get; set; }
        /// <summary>
        /// Only hour and minute are written, so the date and seconds held in TestTime do not reach
        /// the JSON text.
        /// </summary>
        [JsonConverter(typeof(DateTimeConverter_Hm))]
        public DateTime? TestTime { get; set; }
        /// <summary>
        /// The time of day is not written, so a DueDate read back from this text has a midnight
        /// time.
        /// </summary>
        [JsonConverter(typeof(DateTimeConverter_yMd))]
        [DisplayName("Due Date")]
        public DateTime? DueDate { get; set; }
        public string Operator { get; set; }
        [DisplayName("Size")]
        public string MaskSize { get; set; }
        /// <summary>
        /// Uses the same backing pattern as the exercise slots: a null fit factor or pass flag is
        /// stored as 0 or false, and the getters never return null.
        /// </summary>
        public double? FitFactor1 { get { return _fitFactors[0]; } set { _fitFactors[0] = value.GetValueOrDefault(); } }
        public bool? Pass1 { get { return _passStates[0]; } set { _passStates[0] = value.GetValueOrDefault(); } }
        public double? FitFactor2 { get { return _fitFactors[1]; } set { _fitFactors[1] = value.GetValueOrDefault(); } }
        public bool? Pass2 { get { return _passStates[1]; } set { _passStates[1] = value.GetValueOrDefault(); } }
        public double? FitFactor3 { get { return _fitFactors[2]; } set { _fitFactors[2] = value.GetValueOrDefault(); } }
        public bool? Pass3 { get { return _passStates[2]; } set { _passStates[2] = value.GetValueOrDefault(); } }
        public double? FitFactor4 { get { return _fitFactors[3]; } set { _fitFactors[3] = value.GetValueOrDefault(); } }
        public bool? Pass4 { get { return _passStates[3]; } set { _passStates[3] = value.GetValueOrDefault(); } }
        public double? FitFactor5 { get { return _fitFactors[4]; } set { _fitFactors[4] = value.GetValueOrDefault(); } }
        public bool? Pass5 { get { return _passStates[4]; } set { _passStates[4] = value.GetValueOrDefault(); } }
        public double? FitFactor6 { get { return _fitFactors[5]; } set { _fitFactors[5] = value.GetValueOrDefault(); } }
        public bool? Pass6 { get { return _passStates[5]; } set { _passStates[5] = value.GetValueOrDefault(); } }
        public double? FitFactor7 { get { return _fitFactors[6]; } set { _fitFactors[6] = value.GetValueOrDefault(); } }
        public bool? Pass7 { get { return _passStates[6]; } set { _passStates[6] = value.GetValueOrDefault(); } }
        public double? FitFactor8 { get { return _fitFactors[7]; } set { _fitFactors[7] = value.GetValueOrDefault(); } }
        public bool? Pass8 { get { return _passStates[7]; } set { _passStates[7] = value.GetValueOrDefault(); } }
        public double? FitFactor9 { get { return _fitFactors[8]; } set { _fitFactors[8] = value.GetValueOrDefault(); } }
        public bool? Pass9 { get { return _passStates[8]; } set { _passStates[8] = value.GetValueOrDefault(); } }
        public double? FitFactor10 { get { return _fitFactors[9]; } set { _fitFactors[9] = value.GetValueOrDefault(); } }
        public bool? Pass10 { get { return _passStates[9]; } set { _passStates[9] = value.GetValueOrDefault(); } }
        public double? FitFactor11 { get { return _fitFactors[10]; } set { _fitFactors[10] = value.GetValueOrDefault(); } }
        public bool? Pass11 { get { return _passStates[10]; } set { _passStates[10] = value.GetValueOrDefault(); } }
        public double? FitFactor12 { get { return _fitFactors[11]; } set { _fitFactors[11] = value.GetValueOrDefault(); } }
        public bool? Pass12 { get { return _passStates[11]; } set { _passStates[11] = value.GetValueOrDefault(); } }
        public double? AverageAmbient { get; set; }
        [DisplayName("Overall FF")]
        public double? OverallFitFactor { get; set; }
        [DisplayName("Result")]
        public bool OverallPass { get; set; }
        [DisplayName("Accufit S/N")]
        public string SerialNumber { get; set; }

        /// <summary>
        /// MemberwiseClone copies field references. The clone therefore shares the five slot arrays
        /// and the PropertyChanged subscribers of the source, and a value written to Exercise1 on
        /// either object is read through both.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Fixed at twelve elements to match the twelve numbered properties. These arrays are the
        /// only storage for those properties, so an index past 11 would throw.
        /// </summary>
        private string[] _exercises = new string[12];
        private int[] _maskSamples = new int[12];
        private bool[] _excludes = new bool[12];
        private double[] _fitFactors = new double[12];
        private bool[] _passStates = new bool[12];
        private int _algorithm = 0;
    }

    /// <summary>
    /// Reads and writes dates as "yyyy-MM-dd HH:mm:ss" with the invariant culture, so the text does
    /// not depend on the machine's culture settings.
    /// </summary>
    public class DateTimeConverter_yMdHms : Newtonsoft.Json.Converters.IsoDateTimeConverter
    {
        public DateTimeConverter_yMdHms()
        {
            DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
            Culture = System.Globalization.CultureInfo.InvariantCulture;
        }
    }

    /// <summary>
    /// Date only; any time part is dropped when written and comes back as midnight when read.
    /// </summary>
    public class DateTimeConverter_yMd : Newtonsoft.Json.Converters.IsoDateTimeConverter
    {
        public DateTimeConverter_yMd()
        {
            DateTimeFormat = "yyyy-MM-dd";
            Culture = System.Globalization.CultureInfo.InvariantCulture;
        }
    }

    /// <summary>
    /// The invariant culture matters here. In .NET custom formats ':' stands for the culture's time
    /// separator, so another culture could write a different character between hour and minute.
    /// </summary>
    public class DateTimeConverter_Hm : Newtonsoft.Json.Converters.IsoDateTimeConverter
    {
        public DateTimeConverter_Hm()
        {
            DateTimeFormat = "HH:mm";
            Culture = System.Globalization.CultureInfo.InvariantCulture;
        }
    }
}
