/*
 * Holds one respirator's catalogue fields for JSON serialization and data binding; only IsSelected
 * raises PropertyChanged, and it is kept out of the JSON.
 */
using System;
using System.ComponentModel;

using Newtonsoft.Json;

namespace DBManFitTest;

public class Respirator : ICloneable, INotifyPropertyChanged
{
    [JsonIgnore]
    private bool _IsSelected;
    [JsonIgnore]
    public bool IsSelected { get => _IsSelected; set { _IsSelected = value; OnChanged("IsSelected"); } }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnChanged(string prop)
    {
        if (PropertyChanged != null)
            PropertyChanged(this, new (prop));
    }

    [JsonProperty("#Type")]
    public string type { get => "MaskFit.Models.Database.Respirator"; }

    public string Manufacturer { get; set; }

    public string Model { get; set; }

    [DisplayName("Mask Style")]
    public string MaskStyle { get; set; }
    public string Approval { get; set; }

    [DisplayName("Fit Factor Pass Level")]
    public float FitFactorPassLevel { get; set; }
    public string Description { get; set; }
    public string DbInfo { get; set; }
    public bool AutoDescription { get; set; }
    public string Future2 { get; set; }
    public bool Class { get; set; }
    public int LocalTempVal { get; set; }

	public static Respirator CreateNew() => new() { Model = "New Respirator" };

	/// <summary>
	/// MemberwiseClone makes a shallow copy, so string fields are shared and the PropertyChanged
	/// delegate is copied too, meaning existing subscribers also receive the clone's IsSelected
	/// changes.
	/// </summary>
	public object Clone() => MemberwiseClone();
}
