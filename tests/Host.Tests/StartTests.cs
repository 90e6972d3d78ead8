/*
 * Starts the program twice on the fixture's home folder. The first start must serve the
 * server-rendered UI and leave a backup archive, one log file with the version line, and the
 * seeded protocols. The second start must add no migration, protocol or organization rows.
 */
namespace Host.Tests;

[Collection("program")]
public class StartTests(ProgramStart program)
{
    [Fact]
    public async Task StartMakesTheDataAndServesTheUiAndASecondStartAddsNothing()
    {
        // The using block stops the application before the files it wrote are checked.
        using (var app = program.Start())
        {
            var page = await app.CreateClient().GetStringAsync("/settings/organization");
            Assert.Contains("<div id=\"app\"><!--Blazor:", page);
            Assert.Contains("_framework/blazor.web.js", page);
        }
        Assert.NotEmpty(Directory.GetFiles(Path.Combine(program.DataFolder, "Backups"), "Archive*.zip"));
        // Single requires exactly one log file anywhere under the data folder.
        var log = Directory.GetFiles(program.DataFolder, "*log-*", SearchOption.AllDirectories).Single();
        // FileShare.ReadWrite lets the file be read while the logger may still have it open, since
        // the fixture flushes the log only when it is disposed.
        using (var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            Assert.Contains("Software Version 1.0.0.0", reader.ReadToEnd());
        var protocols = program.Count("Protocols");
        Assert.True(protocols > 0);

        using (program.Start()) { }
        // After the second start there must still be exactly one migration row, the same protocol
        // count, and one organization.
        Assert.Equal((1L, protocols, 1L), (program.Count("__EFMigrationsHistory"), program.Count("Protocols"), program.Count("Organizations")));
    }
}
