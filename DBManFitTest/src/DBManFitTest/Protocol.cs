/*
 * Models a fit-test protocol of twelve exercise slots, along with ProtocolExercise views over
 * those slots, for Newtonsoft.Json serialization and INotifyPropertyChanged binding. Exercise
 * names, sample times and exclude flags live in three fixed 12-element arrays on Protocol. Each
 * ProtocolExercise stores nothing of its own and reads and writes the parent's arrays by its
 * 1-based index. Totals are computed on every read rather than stored, so setters that change an
 * input to a total call back into the protocol to raise TotalTime notifications. The exercise
 * collection is built lazily on first use, and the first such setter call can trigger that.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;

using Newtonsoft.Json;

namespace DBManFitTest;

public partial class Protocol : ICloneable, INotifyPropertyChanged
{
    private int _ambientPurge;
    private int _ambientSample;
    private int _maskPurge;
    private int _algorithm;
    private bool _endFitFactorFail;
    /// <summary>
    /// Lazily built cache behind ExercisesAsCollection; it stays null until the first read.
    /// </summary>
    private ObservableCollection<ProtocolExercise>? _exercisesAsCollection;

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Raises PropertyChanged for the given property name and does nothing when there are no
    /// subscribers.
    /// </summary>
    private void OnChanged(string prop)
    {
        if (PropertyChanged != null)
            PropertyChanged(this, new (prop));
    }

	/// <summary>
	/// Serialized under the "#Type" key as a fixed string; because it is get-only, it is written
	/// out but not read back on deserialization.
	/// </summary>
	[JsonProperty("#Type")]
	public string type { get => "MaskFit.Models.Database.Protocol"; }

	public string ProtocolName { get; set; }

	public string Model { get; set; }

	/// <summary>
	/// Null is stored as 0, so the getter never returns null. Every set re-notifies all exercise
	/// totals because calibration time feeds into each of them; AmbientSample and MaskPurge below
	/// work the same way.
	/// </summary>
	public int? AmbientPurge
	{
		get => _ambientPurge;
		set
		{
			_ambientPurge = value ?? 0;
            UpdateAllTotalTime();
		}
	}

    public int? AmbientSample
    {
        get => _ambientSample;
        set
        {
            _ambientSample = value ?? 0;
            UpdateAllTotalTime();
        }
    }

    public int? MaskPurge
    {
        get => _maskPurge;
        set
        {
            _maskPurge = value ?? 0;
            UpdateAllTotalTime();
        }
    }

    /// <summary>
    /// These expose the backing arrays themselves rather than copies, so ProtocolExercise writes go
    /// straight into this protocol's state.
    /// </summary>
    protected internal string[] Exercises { get => _exercises; }
    protected internal int[] SampleTimes { get => _maskSamples; }
    protected internal bool[] Excludes { get => _excludes; }

	/// <summary>
	/// Fixed at twelve slots: the numbered properties map slot n to index n-1, and
	/// GetProtocolExercises creates one ProtocolExercise per element of this array.
	/// </summary>
	protected string[] _exercises = new string[12];
    protected int[] _maskSamples = new int[12];
    protected bool[] _excludes = new bool[12];

	/// <summary>
	/// These numbered properties store null as "", 0 or false and, unlike the ProtocolExercise
	/// setters, raise no TotalTime notification.
	/// </summary>
	public string Exercise1 { get => _exercises[0]; set => _exercises[0] = value ?? ""; }
	public int? MaskSample1 { get => _maskSamples[0]; set => _maskSamples[0] = value ?? 0; }
	public bool? Exclude1 { get => _excludes[0]; set => _excludes[0] = value ?? false; }

    public string Exercise2 { get => _exercises[1]; set => _exercises[1] = value ?? ""; }
    public int? MaskSample2 { get => _maskSamples[1]; set => _maskSamples[1] = value ?? 0; }
    public bool? Exclude2 { get => _excludes[1]; set => _excludes[1] = value ?? false; }

    public string Exercise3 { get => _exercises[2]; set => _exercises[2] = value ?? ""; }
    public int? MaskSample3 { get => _maskSamples[2]; set => _maskSamples[2] = value ?? 0; }
    public bool? Exclude3 { get => _excludes[2]; set => _excludes[2] = value ?? false; }

    public string Exercise4 { get => _exercises[3]; set => _exercises[3] = value ?? ""; }
    public int? MaskSample4 { get => _maskSamples[3]; set => _maskSamples[3] = value ?? 0; }
    public bool? Exclude4 { get => _excludes[3]; set => _excludes[3] = value ?? false; }

    public string Exercise5 { get => _exercises[4]; set => _exercises[4] = value ?? ""; }
    public int? MaskSample5 { get => _maskSamples[4]; set => _maskSamples[4] = value ?? 0; }
    public bool? Exclude5 { get => _excludes[4]; set => _excludes[4] = value ?? false; }

    public string Exercise6 { get => _exercises[5]; set => _exercises[5] = value ?? ""; }
    public int? MaskSample6 { get => _maskSamples[5]; set => _maskSamples[5] = value ?? 0; }
    public bool? Exclude6 { get => _excludes[5]; set => _excludes[5] = value ?? false; }

    public string Exercise7 { get => _exercises[6]; set => _exercises[6] = value ?? ""; }
    public int? MaskSample7 { get => _maskSamples[6]; set => _maskSamples[6] = value ?? 0; }
    public bool? Exclude7 { get => _excludes[6]; set => _excludes[6] = value ?? false; }

    public string Exercise8 { get => _exercises[7]; set => _exercises[7] = value ?? ""; }
    public int? MaskSample8 { get => _maskSamples[7]; set => _maskSamples[7] = value ?? 0; }
    public bool? Exclude8 { get => _excludes[7]; set => _excludes[7] = value ?? false; }

    public string Exercise9 { get => _exercises[8]; set => _exercises[8] = value ?? ""; }
    public int? MaskSample9 { get => _maskSamples[8]; set => _maskSamples[8] = value ?? 0; }
    public bool? Exclude9 { get => _excludes[8]; set => _excludes[8] = value ?? false; }

    public string Exercise10 { get => _exercises[9]; set => _exercises[9] = value ?? ""; }
    public int? MaskSample10 { get => _maskSamples[9]; set => _maskSamples[9] = value ?? 0; }
    public bool? Exclude10 { get => _excludes[9]; set => _excludes[9] = value ?? false; }

    public string Exercise11 { get => _exercises[10]; set => _exercises[10] = value ?? ""; }
    public int? MaskSample11 { get => _maskSamples[10]; set => _maskSamples[10] = value ?? 0; }
    public bool? Exclude11 { get => _excludes[10]; set => _excludes[10] = value ?? false; }

    public string Exercise12 { get => _exercises[11]; set => _exercises[11] = value ?? ""; }
    public int? MaskSample12 { get => _maskSamples[11]; set => _maskSamples[11] = value ?? 0; }
    public bool? Exclude12 { get => _excludes[11]; set => _excludes[11] = value ?? false; }

    public int? Period { get; set; }

    /// <summary>
    /// Changing the algorithm changes how every exercise computes its time, so all totals are
    /// re-notified; any value other than 0 takes the default branch in CalculateTotalTime.
    /// </summary>
    public int? Algorithm
    {
        get => _algorithm;
        set 
        {
            _algorithm = value ?? 0;
            UpdateAllTotalTime();
        }
    }

    public bool? EndOnExFitFactorFail
    {
        get => _endFitFactorFail;
        set => _endFitFactorFail = value ?? false;
    }

	/// <summary>
	/// Left out of the JSON when null.
	/// </summary>
	[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public int? LocalTempVal { get; set; }

    /// <summary>
    /// The protocol ID used by the TELDEVIAMaskFitSample table's ProtocolID
    /// </summary>
	[JsonIgnore]
    public int ProtocolID { get; set; } = 0;

	/// <summary>
	/// Built on first read with one ProtocolExercise per array slot; assigning a new collection
	/// replaces the cache as given.
	/// </summary>
	[JsonIgnore]
    public ObservableCollection<ProtocolExercise> ExercisesAsCollection
	{
        get
        {
            if (_exercisesAsCollection == null)
				_exercisesAsCollection = GetProtocolExercises();
            return _exercisesAsCollection;
        }
        set { _exercisesAsCollection = value; }
	}

    [JsonIgnore]
    public int TotalTime
    {
        get
		{
            int total = 0;
            foreach (var item in ExercisesAsCollection)
                total += item.TotalTime;

            return total;
		}
	}

    /// <summary>
    /// Used by setters whose values affect every exercise: it notifies each exercise first and then
    /// the protocol itself.
    /// </summary>
    protected internal void UpdateAllTotalTime()
    {
        foreach (var ex in ExercisesAsCollection)
            ex.RaisePropertyChanged("TotalTime");
        OnChanged("TotalTime");
	}

    /// <summary>
    /// index is 0-based into the collection, so ExerciseIndex 3 passes 2; an index outside 0..11
    /// throws.
    /// </summary>
    protected internal void UpdateSingleTotalTime(int index)
    {
        ExercisesAsCollection[index].RaisePropertyChanged("TotalTime");
        OnChanged("TotalTime");
    }

	public static Protocol CreateNew()
		=> new() { ProtocolName = "New Protocol" };

	public object Clone() 
    {
        // Setting the timing properties and Algorithm in this initializer runs UpdateAllTotalTime
        // on the new instance, which builds an exercise collection bound to the clone.
        Protocol proto = new()
        {
            ProtocolName = this.ProtocolName,
            Model = this.Model,
            AmbientPurge = this.AmbientPurge,
            AmbientSample = this.AmbientSample,
            MaskPurge = this.MaskPurge,
            Period = this.Period,
            EndOnExFitFactorFail = this.EndOnExFitFactorFail,
            Algorithm = this.Algorithm,
            LocalTempVal = this.LocalTempVal,
		};

        // Copying the arrays element by element keeps the clone's slots separate from this
        // protocol's, since the property initializers above copy none of them.
        System.Array.Copy(_exercises, proto._exercises, _exercises.Length);
        System.Array.Copy(_excludes, proto._excludes, _excludes.Length);
        System.Array.Copy(_maskSamples, proto._maskSamples, _maskSamples.Length);

        return proto;
	}

	/// <summary>
	/// ExerciseIndex is 1-based to match the Exercise1..Exercise12 numbering.
	/// </summary>
	private ObservableCollection<ProtocolExercise> GetProtocolExercises()
	{
		ObservableCollection<ProtocolExercise> list = new();

		for (int i = 0; i< _exercises.Length; i++)
		{
            ProtocolExercise item = new()
            {
                ParentProtocol = this,
                ExerciseIndex = i + 1,
            };
            list.Add(item);
        }
		return list;
	}
}

/// <summary>
/// ParentProtocol must be set and ExerciseIndex must be between 1 and 12 before any slot-backed
/// property is used, or the array access fails.
/// </summary>
public class ProtocolExercise : INotifyPropertyChanged
{
    internal void RaisePropertyChanged(string prop) => PropertyChanged?.Invoke(this, new(prop));
    public event PropertyChangedEventHandler? PropertyChanged;

    public Protocol ParentProtocol { get; set; }
	public int ExerciseIndex { get; set; }
    public bool Exclude
    {
        get
        {
			// Converts the 1-based ExerciseIndex to the array index.
			int i = ExerciseIndex - 1;
            return ParentProtocol.Excludes[i]; 
         } 

        set
        {
            var proto = ParentProtocol;
            int i = ExerciseIndex - 1;
            // Only slots after the first raise a total change; slot 0 is reset to false without
            // any notification.
            if (i != 0) 
            { 
                proto.Excludes[i] = value;
                proto.UpdateSingleTotalTime(i);
            }
            else { proto.Excludes[i] = false; } // forcefully makinng sure that exercise 1 is never exlcuded
        }
    }

    public string Name 
    { 
        get 
        {
			int i = ExerciseIndex - 1;
            return ParentProtocol.Exercises[i]; 
        }
        set
        {
            int i = ExerciseIndex - 1;
            // A name change does not affect any time, so no notification is raised.
            ParentProtocol.Exercises[i] = value;
		}
	}

    public int SampleTime 
    { 
        get
        {
			int i = ExerciseIndex - 1;
            return ParentProtocol.SampleTimes[i];
        }

        set
        {
			int i = ExerciseIndex - 1;
            ParentProtocol.SampleTimes[i] = value;
            // SampleTime feeds only this exercise's time, so only this exercise and the protocol
            // total are re-notified.
            ParentProtocol.UpdateSingleTotalTime(i);
		}

	}

	public int TotalTime
	{
		get => CalculateTotalTime();
	}

    /// <summary>
    /// With calibration 20 and SampleTime 60, algorithm 0 gives 80, or 60 if excluded, and 0
    /// whenever SampleTime is 0. Any other algorithm gives 80 for exercise 1 and 60 for the rest,
    /// ignoring Exclude.
    /// </summary>
    private int CalculateTotalTime()
    {
        int time = 0;
        int calibTime = CalculateCalibrationTime();
        switch (ParentProtocol.Algorithm)
        {
            case 0: // Canary 2024
                if (SampleTime > 0)
                    time = Exclude ? SampleTime : SampleTime + calibTime;
                break;
            
            default: // Portacount Pro+
                if (ExerciseIndex == 1) // Portacount adds the calibTime to the first exercise and not the protocol itself.
                    time = SampleTime + calibTime;
                else
                    time = SampleTime;
                break;
        }
        return time;
    }

    /// <summary>
    /// Sum of MaskPurge, AmbientSample and AmbientPurge; e.g. 11 + 5 + 4 = 20.
    /// </summary>
    private int CalculateCalibrationTime()
    {
        int time = 0;
        
        if (ParentProtocol.MaskPurge != null) time += ParentProtocol.MaskPurge.Value;
        if (ParentProtocol.AmbientSample != null) time += ParentProtocol.AmbientSample.Value;
        if (ParentProtocol.AmbientPurge != null) time += ParentProtocol.AmbientPurge.Value;

        return time;
	}
}
