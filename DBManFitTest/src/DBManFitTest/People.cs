/*
 * Models a person record for JSON exchange and data binding: names, identity, organization,
 * respirator and mask size, four custom label and data pairs, and due and test dates. IsSelected
 * raises PropertyChanged for binding and stays out of JSON, and a fixed "#Type" tag is always
 * written. CreateNew gives a placeholder person, and Clone builds a copy property by property.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace DBManFitTest
{
    public class People : ICloneable, INotifyPropertyChanged
    {
        [JsonIgnore]
        private bool _IsSelected = false;

        [JsonIgnore]
        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }

            set
            {
                _IsSelected = value;
                // Raised on every set, even when the value does not change.
                OnChanged("IsSelected");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnChanged(string prop)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Being get-only, this tag is always written with the same text and cannot be set from
        /// JSON input.
        /// </summary>
        [JsonProperty(PropertyName = "#Type")]
        public string type { get { return "MaskFit.Models.Database.People"; } }

        [DisplayName("First")]
        public string FirstName { get; set; }
        [DisplayName("Middle")]
        public string MiddleName { get; set; }
        [DisplayName("Last")]
        public string LastName { get; set; }
        [DisplayName("ID")]
        public string IdNumber { get; set; }
        public string Respirator { get; set; }
        public string MaskSize { get; set; }
        [DisplayName("Organization")]
        public string Company { get; set; }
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
        public bool Inactive { get; set; }
        /// <summary>
        /// Written without a time of day, so the value read back has a midnight time.
        /// </summary>
        [DisplayName("Due Date")]
        [JsonConverter(typeof(DateTimeConverter_yMd))]
        public DateTime? DueDate { get; set; }
        /// <summary>
        /// Accepts either a full timestamp or a date alone, trying the timestamp format first. It
        /// always writes the full timestamp form, so a date read alone comes back out with "
        /// 00:00:00".
        /// </summary>
        [DisplayName("Test Date")]
        [JsonConverter(typeof(MultiFormatDateConverter), "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd")]
        public DateTime? TestDate { get; set; }
        public bool MedicalClearance { get; set; }
        public int LocalTempVal { get; set; }

        /// <summary>
        /// Only the two name fields are set; every other property keeps its default, such as null
        /// dates, null strings and false flags.
        /// </summary>
        public static People CreateNew()
        {
            return new People() { FirstName = "New", LastName = "Person" };
        }

        public object Clone()
        {
            // This copy sets only the fields listed here. IsSelected takes its default. The copy
            // also starts with no PropertyChanged subscribers.
            return new People() { FirstName = this.FirstName, MiddleName = this.MiddleName, LastName = this.LastName, 
                                  IdNumber = this.IdNumber, Company = this.Company, Location = this.Location,
                                  PeopleNote = this.PeopleNote, Inactive = this.Inactive, DueDate = this.DueDate,
                                  TestDate = this.TestDate, MedicalClearance = this.MedicalClearance,
                                  LocalTempVal = this.LocalTempVal,
                                  Respirator = this.Respirator, MaskSize = this.MaskSize,
                                  Custom1Label = this.Custom1Label, Custom1Data = this.Custom1Data,
                                  Custom2Label = this.Custom2Label, Custom2Data = this.Custom2Data,
                                  Custom3Label = this.Custom3Label, Custom3Data = this.Custom3Data,
                                  Custom4Label = this.Custom4Label, Custom4Data = this.Custom4Data
                                  };
        }
    }
}
