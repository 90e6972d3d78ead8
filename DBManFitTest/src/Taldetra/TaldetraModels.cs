/*
 * Plain record classes whose get/set properties carry rows of a fit-test database: people, masks,
 * protocols with their exercises, daily checks, finished fit tests, custom fields and due dates.
 * ProtocolRecord and ExerciseRecord are linked both ways, through ExerciseRecord.ProtocolId with
 * its Protocol reference and through the ExerciseRecord collection on ProtocolRecord.
 * FitTestRecord holds its own copies of person, mask and protocol fields rather than ids. Most
 * dates and flags are raw byte arrays, while DueDateRecord uses DateTime? and bool?, so moving a
 * value between these shapes needs a conversion.
 */
using System.Collections.Generic;

namespace Taldetra;

/// <summary>
/// Classifier is the only nullable number here, so readers must handle null for it, while Particle,
/// Zero and MaxFf always hold a value.
/// </summary>
public class DailyCheckRecord
{
    public long Id { get; set; }

    public string SerialNumber { get; set; }

    /// <summary>
    /// Stored as raw bytes rather than DateTime, so any reader must decode the bytes itself.
    /// </summary>
    public byte[] Date { get; set; }

    public long Particle { get; set; }

    public long? Classifier { get; set; }

    public long Zero { get; set; }

    public long MaxFf { get; set; }

    public byte[] N95 { get; set; }
}

/// <summary>
/// ProtocolId is nullable, so an exercise can exist without belonging to any protocol; Exclude is
/// bool? here but byte[] in FitTestRecord's numbered Exclude columns.
/// </summary>
public class ExerciseRecord
{
    public long Id { get; set; }

    public long Number { get; set; }

    public string Exercise { get; set; }

    public long MaskSample { get; set; }

    public bool? Exclude { get; set; }

    public long? ProtocolId { get; set; }

    /// <summary>
    /// Reference side of the link whose collection side is ProtocolRecord.ExerciseRecord; the two
    /// should agree with ProtocolId.
    /// </summary>
    public virtual ProtocolRecord Protocol { get; set; }
}

/// <summary>
/// Holds a single number and has no Id property, unlike the other table records here.
/// </summary>
public class DbInfo
{
    public long DbVersion { get; set; }
}

/// <summary>
/// Person fields use the same names as PeopleRecord, mask fields those of MaskRecord, and protocol
/// fields those of ProtocolRecord, so a test row stays readable after those records change. Numbers
/// that are non-null in MaskRecord and ProtocolRecord, such as FfPassLevel and AmbientPurge, are
/// nullable here.
/// </summary>
public class FitTestRecord
{
    public long Id { get; set; }

    public byte[] TestDate { get; set; }

    public byte[] DueDate { get; set; }

    public string Operator { get; set; }

    public string MaskSize { get; set; }

    public string Description { get; set; }

    public long? AvgAmbient { get; set; }

    public long? OverallFf { get; set; }

    public long? OverallPass { get; set; }

    public string SerialNumber { get; set; }

    public byte[] N95 { get; set; }

    public string FirstName { get; set; }

    public string LastName { get; set; }

    public string IdNumber { get; set; }

    public string Company { get; set; }

    public string Location { get; set; }

    public string Note { get; set; }

    public string Custom1Label { get; set; }

    public string Custom1Data { get; set; }

    public string Custom2Label { get; set; }

    public string Custom2Data { get; set; }

    public string Custom3Label { get; set; }

    public string Custom3Data { get; set; }

    public string Custom4Label { get; set; }

    public string Custom4Data { get; set; }

    public string MaskManufacturer { get; set; }

    public string MaskModel { get; set; }

    public string MaskStyle { get; set; }

    public string Approval { get; set; }

    public long? FfPassLevel { get; set; }

    public string MaskDescription { get; set; }

    public string ProtocolName { get; set; }

    public string ProtocolModel { get; set; }

    public long? AmbientPurge { get; set; }

    public long? AmbientSample { get; set; }

    public long? MaskPurge { get; set; }

    public string Period { get; set; }

    public byte[] EndOnFail { get; set; }

    public long? Algorithm { get; set; }

    /// <summary>
    /// Each exercise gets a numbered group of five columns, up to twelve. For example, the third
    /// exercise uses Exercise3, MaskSample3, Exclude3, FitFactor3 and Pass3. A protocol with more
    /// than twelve ExerciseRecord rows has no column group beyond Pass12.
    /// </summary>
    public long? NumExercises { get; set; }

    public string Exercise1 { get; set; }

    public long? MaskSample1 { get; set; }

    /// <summary>
    /// Stored as byte[], so copying ExerciseRecord.Exclude (bool?) into it needs a conversion.
    /// </summary>
    public byte[] Exclude1 { get; set; }

    public long? FitFactor1 { get; set; }

    public byte[] Pass1 { get; set; }

    public string Exercise2 { get; set; }

    public long? MaskSample2 { get; set; }

    public byte[] Exclude2 { get; set; }

    public long? FitFactor2 { get; set; }

    public byte[] Pass2 { get; set; }

    public string Exercise3 { get; set; }

    public long? MaskSample3 { get; set; }

    public byte[] Exclude3 { get; set; }

    public long? FitFactor3 { get; set; }

    public byte[] Pass3 { get; set; }

    public string Exercise4 { get; set; }

    public long? MaskSample4 { get; set; }

    public byte[] Exclude4 { get; set; }

    public long? FitFactor4 { get; set; }

    public byte[] Pass4 { get; set; }

    public string Exercise5 { get; set; }

    public long? MaskSample5 { get; set; }

    public byte[] Exclude5 { get; set; }

    public long? FitFactor5 { get; set; }

    public byte[] Pass5 { get; set; }

    public string Exercise6 { get; set; }

    public long? MaskSample6 { get; set; }

    public byte[] Exclude6 { get; set; }

    public long? FitFactor6 { get; set; }

    public byte[] Pass6 { get; set; }

    public string Exercise7 { get; set; }

    public long? MaskSample7 { get; set; }

    public byte[] Exclude7 { get; set; }

    public long? FitFactor7 { get; set; }

    public byte[] Pass7 { get; set; }

    public string Exercise8 { get; set; }

    public long? MaskSample8 { get; set; }

    public byte[] Exclude8 { get; set; }

    public long? FitFactor8 { get; set; }

    public byte[] Pass8 { get; set; }

    public string Exercise9 { get; set; }

    public long? MaskSample9 { get; set; }

    public byte[] Exclude9 { get; set; }

    public long? FitFactor9 { get; set; }

    public byte[] Pass9 { get; set; }

    public string Exercise10 { get; set; }

    public long? MaskSample10 { get; set; }

    public byte[] Exclude10 { get; set; }

    public long? FitFactor10 { get; set; }

    public byte[] Pass10 { get; set; }

    public string Exercise11 { get; set; }

    public long? MaskSample11 { get; set; }

    public byte[] Exclude11 { get; set; }

    public long? FitFactor11 { get; set; }

    public byte[] Pass11 { get; set; }

    public string Exercise12 { get; set; }

    public long? MaskSample12 { get; set; }

    public byte[] Exclude12 { get; set; }

    public long? FitFactor12 { get; set; }

    public byte[] Pass12 { get; set; }
}

/// <summary>
/// FfPassLevel is a non-nullable long here, so a mask always carries a pass level, while
/// FitTestRecord's copy may be null.
/// </summary>
public class MaskRecord
{
    public long Id { get; set; }

    public string MaskManufacturer { get; set; }

    public string MaskModel { get; set; }

    public string MaskStyle { get; set; }

    public string Approval { get; set; }

    public long FfPassLevel { get; set; }

    public byte[] N95 { get; set; }

    public string MaskDescription { get; set; }

    public byte[] AutoDescription { get; set; }
}

/// <summary>
/// Inactive is raw bytes here, whereas DueDateRecord exposes the same idea as bool?.
/// </summary>
public class PeopleRecord
{
    public long Id { get; set; }

    public string FirstName { get; set; }

    public string LastName { get; set; }

    public string IdNumber { get; set; }

    public string Company { get; set; }

    public string Location { get; set; }

    public string Note { get; set; }

    public string Custom1Label { get; set; }

    public string Custom1Data { get; set; }

    public string Custom2Label { get; set; }

    public string Custom2Data { get; set; }

    public string Custom3Label { get; set; }

    public string Custom3Data { get; set; }

    public string Custom4Label { get; set; }

    public string Custom4Data { get; set; }

    public byte[] Inactive { get; set; }
}

/// <summary>
/// Protocol settings plus the set of exercises that belong to it.
/// </summary>
public class ProtocolRecord
{
    public ProtocolRecord()
    {
        // Starts with an empty set so code can add exercises to a new protocol without first
        // checking for null.
        ExerciseRecord = new HashSet<ExerciseRecord>();
    }

    public long Id { get; set; }

    public string ProtocolName { get; set; }

    public string ProtocolModel { get; set; }

    public long AmbientPurge { get; set; }

    public long AmbientSample { get; set; }

    public long MaskPurge { get; set; }

    public long NumExercises { get; set; }

    public string Period { get; set; }

    public byte[] EndOnFail { get; set; }

    public long Algorithm { get; set; }

    public byte[] N95 { get; set; }

    /// <summary>
    /// Collection side of ExerciseRecord.Protocol; the property name is singular although it holds
    /// many exercises.
    /// </summary>
    public virtual ICollection<ExerciseRecord> ExerciseRecord { get; set; }
}

/// <summary>
/// One custom field definition of a source database; a combo field offers Option0 to Option9.
/// </summary>
public class CustomFieldRecord
{
    public long Id { get; set; }

    public bool Active { get; set; }

    public bool Combo { get; set; }

    public bool Enabled { get; set; }

    public bool Required { get; set; }

    public string LabelName { get; set; }

    /// <summary>
    /// Ten fixed slots, Option0 to Option9; a combo list longer than ten entries has no place to
    /// go.
    /// </summary>
    public string Option0 { get; set; }

    public string Option1 { get; set; }

    public string Option2 { get; set; }

    public string Option3 { get; set; }

    public string Option4 { get; set; }

    public string Option5 { get; set; }

    public string Option6 { get; set; }

    public string Option7 { get; set; }

    public string Option8 { get; set; }

    public string Option9 { get; set; }
}

/// <summary>
/// One row of the dueDateRecord view: when a person's next fit test with a mask is due.
/// </summary>
public class DueDateRecord
{
    /// <summary>
    /// Has no Id property, unlike the table records in this file. DueDate is a nullable DateTime
    /// here, while FitTestRecord keeps its DueDate as bytes.
    /// </summary>
    public string Company { get; set; }

    public DateTime? DueDate { get; set; }

    public string FirstName { get; set; }

    public string IdNumber { get; set; }

    public bool? Inactive { get; set; }

    public string LastName { get; set; }

    public string MaskDescription { get; set; }
}
