using Domain.Models.Person;
using Domain.Services;

namespace Domain.Tests;

public class BackupTests
{
    [Fact]
    public async Task BackupIsWrittenAfterAChangeOnly()
    {
        using var db = new TestDatabase().Start();
        int Archives() => Directory.GetFiles(db.ZipDir, "Archive*.zip").Length;

        // The start backs up after seeding; a backup with nothing changed since adds none.
        int afterStart = Archives();
        db.Backup.CreateBackup(false);
        Assert.Equal(afterStart, Archives());

        await db.Get<PersonService>().CreateFromModel(1, new ManagePersonModel { FirstName = "Ann", LastName = "Lee" }, CancellationToken.None);
        db.Backup.CreateBackup(false);
        Assert.Equal(afterStart + 1, Archives());
        using var zip = System.IO.Compression.ZipFile.OpenRead(Path.Combine(db.ZipDir, $"Archive{afterStart + 1}.zip"));
        Assert.Contains(zip.Entries, e => e.Name == "Melnelix.db");

        // A backup that fails on the way leaves nothing behind that stops the next one.
        var next = Path.Combine(db.ZipDir, $"Archive{afterStart + 2}.zip");
        Directory.CreateDirectory(next);
        db.Backup.CreateBackup(true);
        Directory.Delete(next);
        db.Backup.CreateBackup(true);
        Assert.True(File.Exists(next));
    }
}
