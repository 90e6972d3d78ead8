/*
 * Imports people and fit tests from an older TELDEVIA database by having an embedded Java tool
 * convert it to a .db file. Import first asks for the installed Java version. It then extracts the
 * jar into the per-user application data folder, which also sets TempDir to a real path, copies
 * the upload beside it and runs ConvertOldDatabase. The table list the tool prints decides which
 * of two EF Core contexts reads the converted file. Both branches map rows the same way, with
 * ParseExercises flattening each fit test's twelve exercise slots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Resources;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Data.Common;
using System.Linq;
using Microsoft.EntityFrameworkCore;

using AccessUtils;
using DBManFitTest;

namespace SharedLib.Import.Implementations.TELDEVIA
{

  public class TELDEVIA_802x3xImporter : ImporterInterface
  {
    public readonly bool JavaIsValid = false;

    /// <summary>
    /// Starts as a literal path whose %APPDATA% the file APIs do not expand; ExtractJarResource
    /// replaces it with the real application data folder plus /Melnelix/, so paths built from it
    /// only work after that call.
    /// </summary>
    private string TempDir = "%APPDATA%/Melnelix/";
    /// <summary>
    /// Lowest accepted Java version for JavaVersionCheck; it needs three dot-separated parts,
    /// because CompareVersions indexes parts 1 and 2 whenever the earlier parts match.
    /// </summary>
    private string MinimumJavaVersion = "1.8.0";
    /// <summary>
    /// Filled by JavaVersionCheck with the version text it found; stays empty when no version could
    /// be read.
    /// </summary>
    private string InstalledJavaVersion = "";

    /// <summary>
    /// Outcome of one run of the export tool: success is set only when its output lists tables, and
    /// is802x picks the context that Import opens.
    /// </summary>
    private class ConversionResult
    {
      public bool success = false;
      public string inputFilename { get; set; }
      public string outputFilename { get; set; }
      /// <summary>
      /// True only when the listed tables lack one named Information; it defaults to false, so a
      /// successful run that has that table goes to the 803x context.
      /// </summary>
      public bool is802x {get;set;}
      
    }

    public TELDEVIA_802x3xImporter()
    {
    }

    public ImportedDataset Import(ImportFile file)
    {
      ImportedDataset dataset = new ImportedDataset
      {
        Respirators = new List<ExternalRespirator>(),
        Protocols = new List<ExternalProtocol>(),
        Persons = new List<ExternalPerson>(),
        FitTests = new List<ExternalFitTest>(),
        ValChecks = new List<ExternalValCheck>()
      };

      JavaVersionCheck();
      // Must run before the copy below: it sets TempDir to the real folder and creates it, and the
      // jar must be on disk before ConvertOldDatabase starts java.
      ExtractJarResource();

      // Only the file name is kept, so any folders in the uploaded name are dropped; an earlier
      // upload with the same name is overwritten by FileMode.Create.
      var localFileName = Path.GetFileName(file.Name);

      //copy file to disk.
      using(var newFile = new FileStream($"{TempDir}{localFileName}", FileMode.Create, System.IO.FileAccess.Write))
      {
        // Reads Length bytes starting at the stream's current Position, so if Content was not
        // rewound the tail of the array stays zero; the caller's stream is closed here and cannot
        // be read again.
        var bytes = new byte[file.Content.Length];
        file.Content.Read(bytes, 0, (int)file.Content.Length);
        newFile.Write(bytes, 0, bytes.Length);
        file.Content.Close();
      }

      // Throws if the tool wrote anything to standard error; when it printed no table list,
      // success stays false, neither branch below runs and the dataset comes back empty.
      var convertedFile = ConvertOldDatabase($"{TempDir}{localFileName}");

      if(convertedFile.success && convertedFile.is802x)
      {
        // The context opens the .db file the tool wrote; only people and fit tests are copied out,
        // so Respirators, Protocols and ValChecks stay empty.
        using(var context = new Teldevia802xConversionContext(convertedFile.outputFilename))
        {
          var respirators = context.Respirators;
          var people = context.People;
          var fitTests = context.FitTests;
          var protocols = context.Protocols;
          var dailys = context.Dailys;

          foreach (var person in people)
          {
            var extPerson = new ExternalPerson
            {
              FirstName = person.FirstName,
              LastName = person.LastName,
              MiddleName = person.MiddleName,
              IdNumber = person.IdNumber,
              MedicalClearance = person.MedicalClearance,
              Company = person.Company,
              MaskSize = person.MaskSize
            };

            dataset.Persons.Add(extPerson);
          }

          foreach (var fitTest in fitTests)
          {
            // ExternalPersonId carries the person's IdNumber, which links the test to an entry in
            // Persons. The respirator key joins manufacturer and model with |||, so Maker and M7
            // become Maker|||M7. A missing test date becomes DateTimeOffset.MinValue, and a
            // DateTime converts with the local offset unless its Kind is Utc. Missing numbers
            // become 0 and a missing Class becomes false.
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
        

      }
      // Runs for every successful conversion whose table list includes Information; the mapping
      // matches the 802x branch except that persons are projected with Select.
      if(convertedFile.success && !convertedFile.is802x)
      {
        using(var context = new Teldevia803xConversionContext(convertedFile.outputFilename))
        {
          var respirators = context.Respirators;
          var people = context.People;
          var fitTests = context.FitTests;
          var protocols = context.Protocols;
          var dailys = context.Dailys;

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
            // Same field mapping as the 802x branch and TELDEVIA_804xImporter, so a change here
            // belongs in all three.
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
        

      }

      return dataset;
    }

    /// <summary>
    /// Flattens the twelve numbered exercise columns into a list in slot order, skipping any slot
    /// whose name is null or empty. For example, names in slots 1 and 3 with slot 2 empty give two
    /// exercises, slot 1 then slot 3. A missing fit factor becomes 0 and a missing pass flag
    /// becomes false.
    /// </summary>
    public List<ExternalFitTestExercise> ParseExercises(FitTest fitTest)
    {
      var exercises = new List<ExternalFitTestExercise>();
      if(!string.IsNullOrEmpty(fitTest.Exercise1))
      {
        // The null-forgiving ! only quiets the compiler; the IsNullOrEmpty check above has already
        // excluded null.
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
    /// Returns a dataset with empty lists without looking at the file.
    /// </summary>
    public ImportedDataset Validate(ImportFile file)
    {
      var dataset = new ImportedDataset();
      return dataset;
    }

    /// <summary>
    /// Built from TempDir when it is read, so it names the real folder only after
    /// ExtractJarResource has run.
    /// </summary>
    private string ExportJarFullFilename
    {
      get
      {
        return $"{TempDir}access-export-0.2.0.jar";
      }
    }

    /// <summary>
    /// Copies the jar embedded in the assembly that defines AccessSQLiteContext into TempDir,
    /// overwriting any earlier copy. The resource name is TELDEVIA_Import.Util. plus the jar's file
    /// name; if no resource has that name, the stream is null and CopyTo throws.
    /// </summary>
    private void ExtractJarResource()
    {
      var exportJarFileName = Path.GetFileName(ExportJarFullFilename);
      var JarResourceName = "TELDEVIA_Import.Util." + exportJarFileName;

      using(var jarResource = typeof(AccessSQLiteContext).Assembly.GetManifestResourceStream(JarResourceName))
      {

        // Replaces the unexpanded %APPDATA% path with the real folder; CreateDirectory does
        // nothing when the folder already exists.
        TempDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/Melnelix/";
        Directory.CreateDirectory(TempDir);
        using(var newFile = new FileStream(ExportJarFullFilename, FileMode.Create, System.IO.FileAccess.Write))
        {
          jarResource.CopyTo(newFile);
        }
      }
    }
    /// <summary>
    /// Returns 1 when currentVersion is newer than oldestVersion, -1 when it is older, and 0 when
    /// they are equal or a compared part fails to parse. Parts are compared as major, then minor,
    /// then build, with underscores stripped from the build part. So (1.8.0, 1.8.0_292) compares 0
    /// with 0292, which is 292, and returns 1, while (1.8.0, 11.0.2) returns 1 on the major part
    /// alone.
    /// </summary>
    public int CompareVersions(string oldestVersion, string currentVersion)
    {
      string[] oldestVersionSplit = oldestVersion.Split(new char[]{'.'});
      string[] currentVersionSplit = currentVersion.Split(new char[]{'.'});

      
      int oldestVersionMajor, oldestVersionMinor, oldestVersionBuild, currentVersionMajor, currentVersionMinor, currentVersionBuild;
      
      if(int.TryParse(oldestVersionSplit[0], out oldestVersionMajor) && int.TryParse(currentVersionSplit[0], out currentVersionMajor))
      {
        //Major version must match at least. No upgrading the Major Version.
        if(oldestVersionMajor > currentVersionMajor)
        {
          return -1;
        }
        else if(oldestVersionMajor < currentVersionMajor)
        {
          return 1;
        }
        else if(int.TryParse(oldestVersionSplit[1], out oldestVersionMinor) && int.TryParse(currentVersionSplit[1], out currentVersionMinor))
        {
          //If major version matches, upgrading the minor version must still be supported
          if(oldestVersionMinor > currentVersionMinor)
          {
            return -1;
          }
          else if(oldestVersionMinor < currentVersionMinor)
          {
            return 1;
          }
          else if(int.TryParse(oldestVersionSplit[2].Replace("_",""), out oldestVersionBuild) && int.TryParse(currentVersionSplit[2].Replace("_",""), out currentVersionBuild))
          {
            //If minor version matches, upgrading the build version must still be supported
            if(oldestVersionBuild > currentVersionBuild)
            {
              return -1;
            }
            else if(oldestVersionBuild < currentVersionBuild)
            {
              return 1;
            }
          }
        }
      }
      // Also reached when a compared part is not an integer, which JavaVersionCheck counts as
      // meeting the minimum.
      return 0;
    }

    /// <summary>
    /// True only when a version was read and CompareVersions puts it at or above
    /// MinimumJavaVersion; for example 1.7.0_80 has minor 7 below 8, so CompareVersions gives -1
    /// and the check fails.
    /// </summary>
    public bool JavaVersionCheck() 
    {
      var javaVersion = GetJavaVersion();

      if(string.IsNullOrEmpty(javaVersion))
      {
        return false;
      }

      InstalledJavaVersion = javaVersion;
      return CompareVersions(MinimumJavaVersion, javaVersion) >= 0;
    }

    /// <summary>
    /// Runs java -version, which prints its banner to standard error, and parses only the first
    /// line of it.
    /// </summary>
    public string GetJavaVersion()
    {
      Process process = new Process()
                        {
                            StartInfo = new ProcessStartInfo()
                            {
                                FileName = "java",
                                Arguments = "-version",
                                WindowStyle = ProcessWindowStyle.Hidden,
                                CreateNoWindow = true,
                                RedirectStandardOutput = true,
                                RedirectStandardError = true
                            }
                        };
      
      // If java is not on the path, Start throws Win32Exception; if standard error gives no line,
      // ReadLine returns null and Regex.Match throws. Both cases end in string.Empty.
      try
      {
        process.Start();
        string versionLine = process.StandardError.ReadLine();
        string version = "";
        
        // Matches the 1.x form such as version "1.8.0_292", keeping the underscore build suffix
        // that CompareVersions strips.
        Match match = Regex.Match(versionLine, ".*version \"(1\\.\\d+\\.\\d+_?\\d+)\"");
        
        if (match.Success) 
        {
          version = match.Groups[1].Value;
        }
        else
        {
          // Fallback for the newer form such as version "11.0.2"; when this fails too, version
          // stays empty.
          match = Regex.Match(versionLine, ".*version \"(\\d+\\.\\d+\\.\\d+.*)\".*");
          if (match.Success)
          {
            version = match.Groups[1].Value;
          }
        }

        process.WaitForExit();
        return version;
      }
      catch (System.ComponentModel.Win32Exception)
      {
      }
      catch (Exception)
      {
      }
      return string.Empty;
    }

    /// <summary>
    /// Runs java -jar with the extracted jar, the input path and an output path, and reads what the
    /// tool prints. The output name is TempDir, then the input's name without extension, a dash,
    /// and a local timestamp of month, day, two-digit year, dash, hour, minute and second, then
    /// .db. Repeated conversions of one file only share an output name if they start within the
    /// same second.
    /// </summary>
    private ConversionResult ConvertOldDatabase(string filename)
    {
        var conversionResult = new ConversionResult();
        string resultFile = $"{TempDir}{Path.GetFileNameWithoutExtension(filename)}-{DateTime.Now:MMddyy-HHmmss}.db";
        conversionResult.inputFilename = filename;
        Process process = new Process()
                        {
                            StartInfo = new ProcessStartInfo()
                            {
                                FileName = "java",
                                ArgumentList = { "-jar", ExportJarFullFilename, filename, resultFile },
                                WindowStyle = ProcessWindowStyle.Hidden,
                                CreateNoWindow = true,
                                RedirectStandardOutput = true,
                                RedirectStandardError = true
                            }
                        };
      
        process.Start();
        // Standard error is drained asynchronously while standard output is read to the end, so
        // neither pipe can fill up and stall the tool while the other is read.
        var errorTask = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEnd();
        var error = errorTask.Result;
        process.WaitForExit();

        // Any text on standard error aborts the import, with that text in the message.
        if(!string.IsNullOrEmpty(error))
        {
            throw new Exception("Failed To Import TELDEVIA802x Database: " + error);
        }

        // Expects output like Tables: [A, B] and captures the bracketed list; without it, success
        // stays false.
        var match = Regex.Match(output, @"Tables: \[([^\]]*)\]");
        if(match.Success)
        {
           conversionResult.success = true;
           // A plain substring test, so a table name that only contains Information also rules out
           // the 802x layout.
           if(!match.Groups[1].Value.Contains("Information"))
           {
            conversionResult.is802x = true;
           }
        }
        // Set even when the run fails, though Import opens it only when success is true.
        conversionResult.outputFilename = resultFile;
        return conversionResult;

    }
  }
}
