/*
 * Defines the shapes passed between the importers and their callers: an uploaded file goes in, and
 * an ImportedDataset of external records comes out. The records point at each other by string keys
 * rather than object references, as the fit-test fields show. Each list and exercise collection
 * starts empty, so importers only add to it.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System;
using CsvHelper.Configuration;

namespace SharedLib.Import
{
  /// <summary>
  /// An upload handed to an importer's Import or Validate.
  /// </summary>
  public class ImportFile
  {
    public string Name {get; set;}
    public string FileType {get; set;}
    public string ContentType {get; set;}
    /// <summary>
    /// Importers read Length bytes from its current Position and then close it, so it should be
    /// rewound first and can be used only once.
    /// </summary>
    public MemoryStream Content {get; set;}
  }

  /// <summary>
  /// Every list is created on construction, so an importer that fills none still returns empty,
  /// non-null lists.
  /// </summary>
  public class ImportedDataset
  {
    public List<ExternalRespirator> Respirators { get; set; } = new List<ExternalRespirator>();
    public List<ExternalPerson> Persons { get; set; } = new List<ExternalPerson>();
    public List<ExternalProtocol> Protocols { get; set; } = new List<ExternalProtocol>();
    public List<ExternalValCheck> ValChecks { get; set; } = new List<ExternalValCheck>();
    public List<ExternalFitTest> FitTests { get; set; } = new List<ExternalFitTest>();
  }

  public class ExternalRespirator
  {
    public string Manufacturer { get; set; }
    public string Model { get; set; }
    public string Style { get; set; }
    public string Description { get; set; }
    public double FitFactorPassLevel { get; set; }
    public string ExternalId {get;set;}
  }

  public class ExternalPerson
  {
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string MiddleName { get; set; }
    public string IdNumber { get; set; }
    public bool MedicalClearance { get; set; }
    public DateTimeOffset? DateOfBirth { get; set; }
    public string Company { get; set; }
    public string Location { get; set; }
    public string MaskSize { get; set; }
    public string ExternalId { get; set; }
  }

  public class ExternalProtocol
  {
    public string Name { get; set; }
    public int AmbientPurge { get; set; }
    public int AmbientSample { get; set; }
    public int MaskPurge { get; set; }
    public int TestingPeriod { get; set; }
    public bool EndOnExerciseFail { get; set; }
  }

  public class ExternalProtocolExercise
  {
    public string Name { get; set; }
    public int MaskSample { get; set; }
    public bool Exclude { get; set; }
    public string AnimationKey { get; set; }
    public string Description { get; set; }
    public int ExternalId { get; set; }
    public int Order { get; set; }
  }

  public class ExternalValCheck
  {

  }

  public class ExternalFitTest
  {
    /// <summary>
    /// The TELDEVIA importers set this to the person's IdNumber, matching ExternalPerson.IdNumber
    /// rather than ExternalPerson.ExternalId.
    /// </summary>
    public string ExternalPersonId { get; set; }
    public string ExternalProtocolId { get; set; }
    /// <summary>
    /// The TELDEVIA importers set this to the manufacturer and model joined by |||.
    /// </summary>
    public string ExternalRespiratorId { get; set; }
    public string OperatorName { get; set; }
    /// <summary>
    /// DateTimeOffset.MinValue when the source had no test date.
    /// </summary>
    public DateTimeOffset ExamDate { get; set; }
    public double AverageAmbient { get; set; }
    public double OverallFitFactor { get; set; }
    public string ExternalId { get; set; }
    public bool N95Enabled { get; set; }
    public string MaskSize { get; set; }

    /// <summary>
    /// Get-only and created with the object, so importers add to it with AddRange.
    /// </summary>
    public List<ExternalFitTestExercise> Exercises {get;} = new List<ExternalFitTestExercise>();
  }

  public class ExternalFitTestExercise
  {
    public int ExternalFitTestId { get; set; }
    /// <summary>
    /// Holds the exercise name from the source slot, not a numeric id.
    /// </summary>
    public string ExternalProtocolExerciseId { get; set; }
    public int DurationSeconds { get; set; }
    public double FitFactor { get; set; }
    public bool Pass { get; set; }
  }
}
