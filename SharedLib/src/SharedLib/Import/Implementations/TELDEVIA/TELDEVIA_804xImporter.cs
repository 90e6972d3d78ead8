/*
 * Imports people and fit tests from a database file that TaldetraContext reads directly, with no
 * conversion step. Import copies the upload into the per-user application data folder under a
 * fresh GUID prefix and opens that copy. It maps each person and fit test into the external model,
 * and ParseExercises turns each test's twelve exercise slots into a list. Respirators, protocols
 * and daily checks are not copied into the dataset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.EntityFrameworkCore;

using Taldetra;
using DBManFitTest;

namespace SharedLib.Import.Implementations.TELDEVIA
{
  public class TELDEVIA_804xImporter : ImporterInterface
  {

    /// <summary>
    /// Holds an unexpanded %APPDATA% path until Import replaces it with the real folder.
    /// </summary>
    private string TempDir = "%APPDATA%/Melnelix/";

    public ImportedDataset Import(ImportFile file)
    {

      // The lists come from ImportedDataset's initializers, so AddRange and Add below work without
      // creating them.
      var dataset = new ImportedDataset {};
      // Resolved on every Import and created if missing, so the copy below never targets the
      // literal %APPDATA% path.
      TempDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/Melnelix/";
      Directory.CreateDirectory(TempDir);

      // The GUID prefix keeps two uploads with the same name from overwriting each other, and
      // Path.GetFileName drops any folder part of the uploaded name.
      string destName = $"{TempDir}{Guid.NewGuid()}_{Path.GetFileName(file.Name)}";

      using(var newFile = new FileStream(destName, FileMode.Create, System.IO.FileAccess.Write))
      {
        // Reads Length bytes from the stream's current Position, so Content should be at position
        // 0; the caller's stream is closed afterwards.
        var bytes = new byte[file.Content.Length];
        file.Content.Read(bytes, 0, (int)file.Content.Length);
        newFile.Write(bytes, 0, bytes.Length);
        file.Content.Close();
      }

      // Only PeopleRecord and FitTestRecord feed the dataset, so its Respirators, Protocols and
      // ValChecks lists stay empty.
      using(var context = new TaldetraContext(destName))
      {
        var respirators = context.MaskRecord;
        var people = context.PeopleRecord;
        var fitTests = context.FitTestRecord;
        var protocols = context.ProtocolRecord;
        var dailys = context.DailyCheckRecord;

        dataset.Persons.AddRange(people.Select(p=>new ExternalPerson
          {
              FirstName = p.FirstName,
              LastName = p.LastName,
              MiddleName = p.MiddleName,
              IdNumber = p.IdNumber,
              MedicalClearance = p.MedicalClearance,
              Company = p.Company,
              MaskSize = p.MaskSize
          }));

        foreach(var fitTest in fitTests)
        {
          // Same mapping as TELDEVIA_802x3xImporter: IdNumber links the test to a person, and the
          // respirator key is manufacturer|||model. A missing date becomes
          // DateTimeOffset.MinValue, and a missing number or Class becomes 0 or false.
          var extFitTest = new ExternalFitTest
          {
            ExternalPersonId = fitTest.IdNumber,
            ExternalProtocolId = fitTest.ProtocolName ?? "",
            ExternalRespiratorId = fitTest.Manufacturer + "|||" + fitTest.Model,
            ExamDate = fitTest.TestDate.HasValue ? (DateTimeOffset)fitTest.TestDate.Value : DateTimeOffset.MinValue,
            AverageAmbient = fitTest.AverageAmbient ?? 0,
            OverallFitFactor = fitTest.OverallFitFactor ?? 0,
            N95Enabled = fitTest.Class ?? false,
            MaskSize = fitTest.MaskSize
          };

          extFitTest.Exercises.AddRange(ParseExercises(fitTest));
          dataset.FitTests.Add(extFitTest);
        }


      }

      return dataset;
    }

    /// <summary>
    /// Turns the twelve exercise slots into a list in slot order, skipping slots with a null or
    /// empty name, so a test with only slots 2 and 5 named yields two exercises. Missing fit
    /// factors become 0 and missing pass flags false. It matches the 802x3x importer's method line
    /// for line.
    /// </summary>
    public List<ExternalFitTestExercise> ParseExercises(FitTest fitTest)
    {
      var exercises = new List<ExternalFitTestExercise>();
      if(!string.IsNullOrEmpty(fitTest.Exercise1))
      {
        exercises.Add(new ExternalFitTestExercise{
          ExternalProtocolExerciseId = fitTest.Exercise1!, 
          FitFactor = fitTest.FitFactor1 ?? 0,
          Pass = fitTest.Pass1 ?? false
          });
      }
      if(!string.IsNullOrEmpty(fitTest.Exercise2))
      {
        exercises.Add(new ExternalFitTestExercise{
          ExternalProtocolExerciseId = fitTest.Exercise2!, 
          FitFactor = fitTest.FitFactor2 ?? 0,
          Pass = fitTest.Pass2 ?? false
          });
      }
      if(!string.IsNullOrEmpty(fitTest.Exercise3))
      {
        exercises.Add(new ExternalFitTestExercise{
          ExternalProtocolExerciseId = fitTest.Exercise3!, 
          FitFactor = fitTest.FitFactor3 ?? 0,
          Pass = fitTest.Pass3 ?? false
          });
      }
      if(!string.IsNullOrEmpty(fitTest.Exercise4))
      {
        exercises.Add(new ExternalFitTestExercise{
          ExternalProtocolExerciseId = fitTest.Exercise4!, 
          FitFactor = fitTest.FitFactor4 ?? 0,
          Pass = fitTest.Pass4 ?? false
          });
      }
      if(!string.IsNullOrEmpty(fitTest.Exercise5))
      {
        exercises.Add(new ExternalFitTestExercise{
          ExternalProtocolExerciseId = fitTest.Exercise5!, 
          FitFactor = fitTest.FitFactor5 ?? 0,
          Pass = fitTest.Pass5 ?? false
          });
      }
      if(!string.IsNullOrEmpty(fitTest.Exercise6))
      {
        exercises.Add(new ExternalFitTestExercise{
          ExternalProtocolExerciseId = fitTest.Exercise6!, 
          FitFactor = fitTest.FitFactor6 ?? 0,
          Pass = fitTest.Pass6 ?? false
          });
      }
      if(!string.IsNullOrEmpty(fitTest.Exercise7))
      {
        exercises.Add(new ExternalFitTestExercise{
          ExternalProtocolExerciseId = fitTest.Exercise7!, 
          FitFactor = fitTest.FitFactor7 ?? 0,
          Pass = fitTest.Pass7 ?? false
          });
      }
      if(!string.IsNullOrEmpty(fitTest.Exercise8))
      {
        exercises.Add(new ExternalFitTestExercise{
          ExternalProtocolExerciseId = fitTest.Exercise8!, 
          FitFactor = fitTest.FitFactor8 ?? 0,
          Pass = fitTest.Pass8 ?? false
          });
      }
      if(!string.IsNullOrEmpty(fitTest.Exercise9))
      {
        exercises.Add(new ExternalFitTestExercise{
          ExternalProtocolExerciseId = fitTest.Exercise9!, 
          FitFactor = fitTest.FitFactor9 ?? 0,
          Pass = fitTest.Pass9 ?? false
          });
      }
      if(!string.IsNullOrEmpty(fitTest.Exercise10))
      {
        exercises.Add(new ExternalFitTestExercise{
          ExternalProtocolExerciseId = fitTest.Exercise10!, 
          FitFactor = fitTest.FitFactor10 ?? 0,
          Pass = fitTest.Pass10 ?? false
          });
      }
      if(!string.IsNullOrEmpty(fitTest.Exercise11))
      {
        exercises.Add(new ExternalFitTestExercise{
          ExternalProtocolExerciseId = fitTest.Exercise11!, 
          FitFactor = fitTest.FitFactor11 ?? 0,
          Pass = fitTest.Pass11 ?? false
          });
      }
      if(!string.IsNullOrEmpty(fitTest.Exercise12))
      {
        exercises.Add(new ExternalFitTestExercise{
          ExternalProtocolExerciseId = fitTest.Exercise12!, 
          FitFactor = fitTest.FitFactor12 ?? 0,
          Pass = fitTest.Pass12 ?? false
          });
      }

      return exercises;
    }

    /// <summary>
    /// Returns an empty dataset without reading the file.
    /// </summary>
    public ImportedDataset Validate(ImportFile file)
    {
      var dataset = new ImportedDataset();
      return dataset;
    }
  }
}
