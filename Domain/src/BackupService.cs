/*
 * Copies a SQLite database and the other files in its folder from an older location to a newer
 * one, and keeps a rotating set of numbered zip archives of the current database folder. All paths
 * come from configuration and are read once, in the constructor. Copying and zipping both work the
 * same way. The live database is first copied into a TempDBFolder subfolder. Every non-database
 * file in the folder is then gathered together with that temporary copy, and the temporary folder
 * is deleted afterwards. CreateBackup numbers each new archive one above the highest existing
 * ArchiveN.zip. Before each new archive is written, the lowest-numbered file in the archive folder
 * is removed once that folder holds ten or more files.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.IO.Compression;
using Microsoft.Extensions.Configuration;
using System.Text.RegularExpressions;
using System.Linq;
using Microsoft.Data.Sqlite;

public class BackupService
{
    /// <summary>
    /// Any file whose last extension contains this text is left out of the gathered file set.
    /// </summary>
    private const string DBEXTENSION = ".db";
    private const string BACKUPDBEXTENSION = ".db.bak";
    /// <summary>
    /// Pruning starts once the archive folder holds this many files, so a folder of archives only
    /// stays at ten after each new archive.
    /// </summary>
    private const int MAXIMUMBACKUP = 10;
    private static readonly Serilog.ILogger logger = Serilog.Log.ForContext<BackupService>();

    /// <summary>
    /// Each setting has an Old twin. CopyDbandFiles reads the Old source file and folder and copies
    /// into dbPath, while the backup methods use the current paths.
    /// </summary>
    private string sourceFilePathOld = "";
    private string sourceFilePath = "";
    private string sourceFileNameOld = "";
    private string sourceFileName = "";
    private string dbPathOld = "";
    private string dbPath = "";
    private string IsChangeDBFilePathOld = "";
    private string IsChangeDBFilePath = "";
    private string ZippedFilesPathOld = "";
    private string ZippedFilesPath = "";
    private string regexPatternArchive = "";
    private string BACKUPEXTENSION = "*.bak*";
    private string ARCHIVENAME = "Archive";
    private string ARCHIVEEXTENSION = ".zip";

    /// <summary>
    /// Each configured value goes through ExpandEnvironmentVariables, so placeholders such as
    /// %APPDATA% become real paths.
    /// </summary>
    public BackupService(IConfiguration configuration)
    {
        sourceFilePathOld = Environment.ExpandEnvironmentVariables(configuration["ConnectionStrings:SQLiteSourceOld"]);
        if(sourceFilePathOld != null)
        {
            sourceFileNameOld = Path.GetFileName(sourceFilePathOld);
        }
        sourceFilePath = Environment.ExpandEnvironmentVariables(configuration["ConnectionStrings:SQLiteSource"]);
        if(sourceFilePath != null)
        {
            sourceFileName = Path.GetFileName(sourceFilePath);
        }
        dbPathOld = Environment.ExpandEnvironmentVariables(configuration["ConnectionStrings:BackupDestinationOld"]);
        dbPath = Environment.ExpandEnvironmentVariables(configuration["ConnectionStrings:BackupDestination"]);
        IsChangeDBFilePathOld = Environment.ExpandEnvironmentVariables(configuration["ConnectionStrings:ChangesDBOld"]);
        IsChangeDBFilePath = Environment.ExpandEnvironmentVariables(configuration["ConnectionStrings:ChangesDB"]);
        ZippedFilesPathOld = Environment.ExpandEnvironmentVariables(configuration["ConnectionStrings:ZippedFilesOld"]);
        ZippedFilesPath = Environment.ExpandEnvironmentVariables(configuration["ConnectionStrings:ZippedFiles"]);
        // The result is Archive(\d+)\.zip, and group 1 holds the version. For example, a path
        // ending in Archive7.zip matches and yields 7.
        regexPatternArchive = ARCHIVENAME + @"(\d+)\" + ARCHIVEEXTENSION;
    }

    /// <summary>
    /// Returns true when the old source file is missing or when no file could be copied. It returns
    /// false as soon as at least one file copies.
    /// </summary>
    public bool CopyDbandFiles()
    {
        bool copyFailed = true;
        if (!File.Exists(sourceFilePathOld))
        {
            return copyFailed;
        }
        // The temporary copy is made before listing, so it ends up in the list of files to copy.
        string tempDB = CreateTempDBToCopy(dbPathOld, sourceFilePathOld);
        List<string> includedFiles = GetFilesToInclude(dbPathOld, tempDB);
        if(!Directory.Exists(dbPath))
        {
            Directory.CreateDirectory(dbPath);
        }
        if(!Directory.Exists(dbPath)){
            logger.Error("Failed to create Melnelix directory at Documents folder. Db will not be copied from appdata");
            copyFailed = true;
        }
        else
        {
            foreach (string file in includedFiles)
            {
                if (File.Exists(file))
                {
                    // Get the filename from the source file path
                    string fileName = Path.GetFileName(file);

                    // Combine the directory path and the filename to create the destination file path
                    string destinationPath = Path.Combine(dbPath, fileName);

                    try
                    {
                        // Files found in subfolders are copied flat by name and overwrite existing
                        // files. If two files share a name, the later one wins.
                        File.Copy(file, destinationPath, true);
                        Console.WriteLine("File successfully copied.");
                        copyFailed = false;
                    }
                    catch (IOException ex)
                    {
                        // Handle any exceptions that may occur during the file copy
                        Console.WriteLine("An error occurred: " + ex.Message);
                    }
                }
            }
            DeleteDirectoryAndContents(tempDB);
        }
        return copyFailed;
    }

    /// <summary>
    /// Any exception is printed to the console and swallowed, so a failed backup never reaches the
    /// caller. For example, with Archive3.zip and Archive5.zip present, the version is 5 and the
    /// new archive is Archive6.zip.
    /// </summary>
    public void CreateBackup(bool isSchemaChange)
    {
        try
        {
            int version = 0;
            List<string> zippedFiles = null;
            if (Directory.Exists(ZippedFilesPath))
            {
                // The listing is not recursive, and only names matching the archive pattern count
                // toward the version.
                zippedFiles = Directory.GetFiles(ZippedFilesPath).Where(file => Regex.IsMatch(file, regexPatternArchive)).ToList();
            }
            if (zippedFiles == null || zippedFiles.Count < 1)
            {
                // With no archives yet, the first archive written is Archive1.zip.
                CreateBackUps(version);
            }
            else
            {
                version = zippedFiles.Select(file => GetVersionNumber(file, regexPatternArchive)).Max();
                if (isSchemaChange)
                {
                    CreateBackUps(version);
                }
                else if (UpdateFile(IsChangeDBFilePath)){
                    CreateBackUps(version);
                }
            }
        } catch (Exception ex) {
            Console.WriteLine(ex.ToString());
        }
    }

    /// <summary>
    /// The oldest archive is pruned before the new one is counted. The finally block removes the
    /// temporary folder even when zipping throws.
    /// </summary>
    public void CreateBackUps(int version)
    {
        DeleteMostOutdatedArchive();
        string tempDB = CreateTempDBToCopy(dbPath, sourceFilePath);
        try
        {
            List<string> dbFilesToInclude = GetFilesToInclude(dbPath, tempDB);
            ZipFolder(dbPath, dbFilesToInclude, version + 1);
        }
        finally
        {
            DeleteDirectoryAndContents(tempDB);
        }
    }

    /// <summary>
    /// Deletes the parent directory of the given path, with everything inside it, not just the file
    /// itself.
    /// </summary>
    public void DeleteDirectoryAndContents(string filePath)
    {
        Directory.Delete(Path.GetDirectoryName(filePath), true);
    }

    public void ZipFolder(string sourceFolderPath, List<string> filesToInclude, int version)
    {
        if(!Directory.Exists(ZippedFilesPath))
        {
            Directory.CreateDirectory(ZippedFilesPath);
        }
        // Entries take only the file name, so the archive is flat however deep the source files
        // were.
        using (var backupZip = ZipFile.Open(Path.Combine(ZippedFilesPath, ARCHIVENAME + version + ARCHIVEEXTENSION), ZipArchiveMode.Create)) 
        {
            foreach (string file in filesToInclude)
            {
                string relativePath = Path.GetFileName(file);
                // Add each file to the zip
                if (File.Exists(file))
                {
                    backupZip.CreateEntryFromFile(file, relativePath, CompressionLevel.Optimal);
                }
                else
                {
                    // A listed file that has vanished is reported and skipped, and the archive is
                    // still written without it.
                    Console.WriteLine("File not found: " + relativePath);
                }
                
            }
        }
    }

    public void ExtractZippedFolder(string path, string extractPath)
    {
        ZipFile.ExtractToDirectory(path, extractPath);
    }

    /// <summary>
    /// Searches the folder recursively. For example, data.db-wal has the extension .db-wal and is
    /// excluded, while notes.txt and app.db.bak (extension .bak) are kept.
    /// </summary>
    public List<string> GetFilesToInclude(string folderPath, string tempDB)
    {
        List<string> list = new List<string>();
        foreach (var file in Directory.GetFiles(folderPath, "*.*", SearchOption.AllDirectories))
        {
            var filename = Path.GetFileName(file);
            var extension = Path.GetExtension(filename);
            if(!extension.Contains(DBEXTENSION, StringComparison.OrdinalIgnoreCase)
                && !extension.Contains("-shm", StringComparison.OrdinalIgnoreCase)
                && !extension.Contains("-wal", StringComparison.OrdinalIgnoreCase))
            {
                list.Add(file);
            }
        }
        // The temporary copy sits under the same folder but is filtered out when its name ends in
        // .db, so it is added here explicitly.
        list.Add(tempDB);
        
        return list;
    }

    /// <summary>
    /// Overwrites a copy left in the temp folder, for example by an earlier run that failed.
    /// </summary>
    private string CreateTempDBToCopy(string destinationPath, string sourcePath)
    {
        // CreateDirectory does nothing if TempDBFolder already exists. The source file keeps its
        // own name inside that folder.
        Directory.CreateDirectory(destinationPath + @"\TempDBFolder\");
        string destinationFilePath = Path.Combine(destinationPath + @"\TempDBFolder\", Path.GetFileName(sourcePath));
        File.Copy(sourcePath, destinationFilePath, true);
        return destinationFilePath;
    }

    /// <summary>
    /// Sorting descending and taking the last item picks the lowest .dbN number. Names without that
    /// suffix get -1 and are therefore deleted first. The -shm and -wal companions are removed
    /// along with the file.
    /// </summary>
    private void DeleteMostOutdatedFile(List<string> backupFiles)
    {
        if (backupFiles.Count >= MAXIMUMBACKUP)
        {
            var regexPattern = @"\.db(\d+)$";
            string mostOutdatedFile = backupFiles.OrderByDescending(file => GetVersionNumber(file, regexPattern)).Last();
            File.Delete(mostOutdatedFile);
            File.Delete(mostOutdatedFile + "-shm");
            File.Delete(mostOutdatedFile + "-wal");
        }
    }
    
    private void DeleteMostOutdatedArchive()
    {
        if(Directory.Exists(ZippedFilesPath))
        {
            List<string> backupFiles = Directory.GetFiles(ZippedFilesPath).ToList();
            if (backupFiles.Count >= MAXIMUMBACKUP)
            {
                // Any file in the archive folder that does not match the archive pattern gets -1,
                // so it is removed before any numbered archive.
                string mostOutdatedFile = backupFiles.OrderByDescending(file => GetVersionNumber(file, regexPatternArchive)).Last();
                File.Delete(mostOutdatedFile);
            }
        }
    }

    private string GetBackupFileName(int version)
    {
        // For example, a source named app.db with version 3 gives app.db.bak3 in dbPath.
        var fileName = $"{Path.GetFileNameWithoutExtension(sourceFileName)}{BACKUPDBEXTENSION}{version}";
        return Path.Combine(dbPath, fileName);
    }

    private static int GetVersionNumber(string fileName, string regex)
    {
        Match match = Regex.Match(fileName, regex);
        // Returns -1 when the pattern does not match or the digits overflow an int.
        if (match.Success && int.TryParse(match.Groups[1].Value, out int versionNumber))
        {
            return versionNumber;
        }
        else
        {
            return -1;
        }
    }

    public bool UpdateFile(string filePath)
    {
        // Both a missing marker and an empty one mean no changes, and in either case nothing is
        // deleted.
        if (File.Exists(filePath) && new FileInfo(filePath).Length > 0)
        {
            File.Delete(filePath);
            return true;
        }
        return false;
    }

    private void WriteToFile(string filePath, string content)
    {
        // Passing false to the writer replaces any existing content instead of appending to it.
        using (StreamWriter writer = new StreamWriter(filePath, false))
        {
            writer.WriteLine(content);
        }
    }

    public int? GetSchemaVersion(string dbFilePath)
    { 
        using (var connection = new SqliteConnection($"Data Source={dbFilePath}"))
        {
            connection.Open();
            var command = new SqliteCommand("PRAGMA schema_version;", connection);
            // SQLite's schema_version counter changes whenever the schema changes. Convert.ToInt32
            // narrows the returned integer, and a null scalar would become 0.
            return Convert.ToInt32(command.ExecuteScalar());
        }
    }
}
