/*
 * Writes a legacy database file holding one person and one fit test, imports it through
 * ImportService for organization 1, and expects the import to succeed. The report list must then
 * hold two tests: the one CreateTestAsync made, which has no external id, and the imported one.
 */
using DBManFitTest;
using Domain.Services;
using SharedLib.Import;
using SharedLib.Tests;
using Taldetra;

namespace Domain.Tests;

public class ImportTests
{
    [Fact]
    public async Task LegacyFileTestsAreImportedBesideTestsWithoutExternalId()
    {
        using var db = new TestDatabase().Start();
        await FitTestTests.CreateTestAsync(db);
        await db.Get<OrganizationService>().GetSettings(1, CancellationToken.None);
        string path = Path.Combine(db.Dir, "old.db");
        // The legacy context is disposed before the file's bytes are read, so the import works
        // from the finished file.
        using (var legacy = new TaldetraContext(path))
        {
            LegacyDb.Insert(legacy, typeof(People), new() { ["firstName"] = "Bo", ["lastName"] = "Ek", ["idNumber"] = "E7" });
            // The fit test row joins the person row through the shared idNumber E7.
            LegacyDb.Insert(legacy, typeof(FitTest), new()
            {
                ["idNumber"] = "E7", ["maskManufacturer"] = "3M", ["maskModel"] = "8210", ["protocolName"] = "OSHA 29CFR1910.134",
                ["testDate"] = "2024-05-06 07:08:09", ["overallFf"] = 250.0,
            });
        }

        var file = new ImportFile { Name = "old.db", FileType = ".db", Content = new MemoryStream(File.ReadAllBytes(path)) };
        var result = await db.Get<ImportService>().ImportFile(1, file, CancellationToken.None);
        Assert.Equal(ImportService.ImportResult.Success, result.Result);
        // Two tests: the imported one did not replace the one created beforehand.
        Assert.Equal(2, (await db.Get<FitTestService>().ListReport(1, CancellationToken.None)).Count);
    }
}
