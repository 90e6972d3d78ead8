/*
 * Exercises the program's import and export through its API client and the /importdata page. Each
 * test starts the shared program and tags its people, respirators and protocols with a random
 * eight-character tag, so data from other tests does not interfere. Files come in as .mfdb JSON,
 * CSV, an 804x SQLite database built here with LegacyDb, and 802x and 803x Access files kept under
 * data; each is tried first, then imported. The last two tests start programs with homes of their
 * own to check the start's backup and its copy from the old data place.
 */
using System.Text.Json;
using Api.Client;
using Bunit;
using Api.Client.Factories;
using DBManFitTest;
using Domain.Models.Imports;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using SharedLib.Tests;
using Taldetra;

namespace Host.Tests;

/// <summary>
/// The /importdata jobs through the client the program hands the import pages: each file is tried
/// (validated) first, then imported, as ImportFile and ImportRecordsNoError do.
/// </summary>
[Collection("program")]
public class ImportExportTests(ProgramStart program) : IDisposable
{
    /// <summary>
    /// One program per test instance, disposed with it; the tag is the first eight hex digits of a
    /// new Guid.
    /// </summary>
    readonly WebApplicationFactory<Program> app = program.Start();
    readonly string tag = Guid.NewGuid().ToString("N")[..8];

    IClient Client => app.Services.GetRequiredService<BaseClientFactory>().GetClient();

    public void Dispose() => app.Dispose();

    /// <summary>
    /// The stream is a MemoryStream, which the CSV test relies on to take the bytes again.
    /// </summary>
    static FileParameter File(string name, byte[] bytes) => new(new MemoryStream(bytes), name, "application/octet-stream");

    /// <summary>An .mfdb with a new person, their fit test on a new protocol and respirator, and a daily check of the test's device.</summary>
    string Mfdb(string id)
    {
        // Two exercises passing at 180 and 220 with an overall 200, naming a manufacturer, model
        // and protocol new to the program, so the import has to add them.
        var test = new MfdbFitTest { IdNumber = id, FirstName = "Mo", LastName = tag, Manufacturer = "Maker " + tag, Model = "M" + tag,
            ProtocolName = "Protocol " + tag, Period = 10, Exercise1 = "Normal", MaskSample1 = 30, Exercise2 = "Deep", MaskSample2 = 30,
            FitFactor1 = 180, Pass1 = true, FitFactor2 = 220, Pass2 = true, SerialNumber = "S" + tag, TestDate = "2024-05-06 07:08:09",
            AverageAmbient = 5000, OverallFitFactor = 200, OverallPass = true };
        return JsonSerializer.Serialize(new Mfdb { People_Data = [new MfdbPerson { IdNumber = id, FirstName = "Mo", LastName = tag }],
            FitTest_Data = [test], Daily_Data = [new MfdbDaily { SerialNumber = "S" + tag, Date = "2024-05-06 06:00:00", MaximumFitFactor = 100000, Pass = true }] });
    }

    [Fact]
    public async Task MfdbIsValidatedImportedAndASecondImportAddsNothingTwice()
    {
        var mfdb = Mfdb("M" + tag);
        var tried = await Client.Import_TryImportMfdbAsync(mfdb);
        // The try pass sorts records by ImportResult: one person and one test to be created, and
        // no errors.
        Assert.Equal((ImportResult.Success, 1, 1, 0), (tried.Result, tried.ValidPeople[ImportResult.RecordCreated].Count, tried.ValidTests[ImportResult.RecordCreated].Count, tried.ErrorRecords.Count));
        var imported = await Client.Import_RunImportMfdbAsync(mfdb);
        // The run adds the person, the test and one respirator.
        Assert.Equal((ImportResult.Success, 1, 1, 1), (imported.Result, imported.PeopleAdded, imported.TestsAdded, imported.RespiratorsAdded));

        // With the same file again, the person and test are reported as duplicates, and the run
        // adds neither.
        var again = await Client.Import_TryImportMfdbAsync(mfdb);
        Assert.Equal((1, 1), (again.InvalidPeople[ImportResult.DuplicatePerson].Count, again.InvalidTests[ImportResult.DuplicateTest].Count));
        var twice = await Client.Import_RunImportMfdbAsync(mfdb);
        Assert.Equal((ImportResult.Success, 0, 0), (twice.Result, twice.PeopleAdded, twice.TestsAdded));

        var person = (await Client.Person_GetSummaryAsync()).Single(p => p.EmployeeId == "M" + tag);
        var report = (await Client.FitTest_ListForUserAsync(person.Id)).Single();
        // The imported report carries the file's protocol name and respirator model, and both
        // exercises.
        Assert.Equal(("Protocol " + tag, "M" + tag, 2), (report.ProtocolName, report.RespiratorModel, report.Exercises.Count));
        var device = await Client.RenneRix_GetBySerialAsync("S" + tag);
        // The daily record becomes one validation check for the device with the file's serial.
        Assert.Single(await Client.ValidationCheck_ListByTenantAsync(), c => c.DeviceId == device.Id);
    }

    [Fact]
    public async Task AnMfdbChosenOnTheImportPageIsPreviewedThenImported()
    {
        await Client.User_CreateUserAsync("Ann", "Op" + tag, "");
        var (ui, page, _) = ProgramUi.OpenAt(app.Services, new MemoryLocalStorage(), "/importdata");
        using var _ = ui;
        page.WaitForElement("button:contains('Begin Import')").Click();
        page.WaitForElement("#upload-file-input");
        // More files than the page takes at once are refused, and the page is ready for the next choice.
        page.FindComponent<InputFile>().UploadFiles(Enumerable.Range(0, 11).Select(i => InputFileContent.CreateFromText("{}", $"f{i}.mfdb")).ToArray());
        // No spinner left shows the page is done with the refused batch and ready for the next
        // file.
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".container-spinner")), TimeSpan.FromSeconds(10));
        // Once the file is checked the import moves on to its next step, which takes the file input away.
        try { page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText(Mfdb("U" + tag), "site.mfdb")); }
        catch (Bunit.Rendering.ComponentDisposedException) { }

        // "Fit Tests (1)" in the markup is the preview of the uploaded file's one test.
        page.WaitForAssertion(() => Assert.Contains("Fit Tests (1)", page.Markup), TimeSpan.FromSeconds(10));
        page.Find("button:contains('Continue Import')").Click();
        // After Continue Import the page reports the file name with its result.
        page.WaitForAssertion(() => Assert.Contains("site.mfdb The records were imported.", page.Markup), TimeSpan.FromSeconds(10));
        Assert.Contains(await Client.Person_GetSummaryAsync(), p => p.EmployeeId == "U" + tag);
    }

    [Fact]
    public async Task CsvPeopleAreAddedAndARowWhoseIdIsTakenIsReportedAndSkipped()
    {
        // C0<tag> exists before the import, so the second CSV row, Cy, clashes on its id.
        await Client.Person_CreateAsync(new ManagePersonModel { FirstName = "Ann", LastName = tag, IdNumber = "C0" + tag, Company = "Acme", Location = "" });
        var csv = File("people.csv", System.Text.Encoding.UTF8.GetBytes(
            "First Name,Last Name,Middle Name,ID Number,Medical Clearance,Date of Birth,Company,Mask Size\n" +
            $"Bea,{tag},,C1{tag},true,1990-01-02,Acme,M\n" +
            $"Cy,{tag},,C0{tag},false,1991-03-04,Acme,L\n" +
            $"Di,{tag},,C2{tag},true,1992-05-06,Acme,S\n"));

        var tried = await Client.Import_TryImportDBFileAsync(csv, "people.csv");
        // Rows are counted from 0 after the header: Bea is 0, Cy is 1 and Di is 2, so the
        // duplicate is reported at index 1.
        Assert.Equal([1], tried.ErrorRecords[ImportResult.DuplicatePerson]);
        Assert.True(tried.isExistInvalidData);
        // The upload is rebuilt with ToArray, which copies the whole MemoryStream whatever its
        // position after the try pass.
        var imported = await Client.Import_ImportDBFileAsync(File("people.csv", ((MemoryStream)csv.Data).ToArray()), "people.csv");

        // Two of the three rows are added, and the skipped row leaves the existing C0 person as
        // the only one with that id.
        Assert.Equal((ImportResult.Success, 2), (imported.Result, imported.PeopleAdded));
        var people = (await Client.Person_GetSummaryAsync()).Where(p => p.Name.Contains(tag)).Select(p => p.EmployeeId).Order();
        Assert.Equal(["C0" + tag, "C1" + tag, "C2" + tag], people);
    }

    [Fact]
    public async Task Teldevia804xFileGivesItsPeopleAndFitTests()
    {
        // The test's respirator, added as the Respirators page adds one.
        var org = await Client.Organization_GetCurrentOrgInfoAsync();
        // The manufacturer and model match the names that the legacy FitTest row refers to.
        var maker = await Client.Respirator_CreateManufacturerAsync(new RespiratorManufacturerModel { Name = "Maker " + tag, _tenantId = org.TenantId });
        await Client.Respirator_CreateAsync(new RespiratorModel { _tenantId = org.TenantId, ManufacturerId = maker, Model = "R" + tag, Style = "Half Mask", Description = "", FitFactorPassLevel = 100 });
        string path = Path.Combine(program.Home, tag + ".db");
        // The using block disposes the context before the file's bytes are read.
        using (var legacy = new TaldetraContext(path))
        {
            LegacyDb.Insert(legacy, typeof(People), new() { ["firstName"] = "Bo", ["lastName"] = tag, ["idNumber"] = "T" + tag });
            LegacyDb.Insert(legacy, typeof(FitTest), new()
            {
                ["idNumber"] = "T" + tag, ["maskManufacturer"] = "Maker " + tag, ["maskModel"] = "R" + tag, ["protocolName"] = "OSHA 29CFR1910.134",
                ["testDate"] = "2024-05-06 07:08:09", ["overallFf"] = 250.0,
            });
        }
        // Clears pooled connections that could still hold the database file before it is read.
        SqliteConnection.ClearAllPools();
        var bytes = System.IO.File.ReadAllBytes(path);

        var tried = await Client.Import_TryImportDBFileAsync(File("old.db", bytes), "old.db");
        // The try pass already reports one person and one test for this format.
        Assert.Equal((ImportResult.Success, 1, 1), (tried.Result, tried.PeopleAdded, tried.TestsAdded));
        var imported = await Client.Import_ImportDBFileAsync(File("old.db", bytes), "old.db");

        Assert.Equal((1, 1), (imported.PeopleAdded, imported.TestsAdded));
        var person = (await Client.Person_GetSummaryAsync()).Single(p => p.EmployeeId == "T" + tag);
        // The row's overallFf of 250 comes through as the report's overall fit factor.
        Assert.Equal(250, (await Client.FitTest_ListForUserAsync(person.Id)).Single().OverallFitFactor);
    }

    [Fact]
    public async Task Teldevia802xAnd803xAccessFilesGiveTheirPeopleAndFitTestWithItsDate()
    {
        // The files' respirator (under the seeded 3M) and protocol, added as the Respirators and Custom protocols pages add them.
        var org = await Client.Organization_GetCurrentOrgInfoAsync();
        // The manufacturer is looked up by name among the seeded ones instead of being created.
        var maker = (await Client.Respirator_ListManufacturersAsync()).First(m => m.Name == "3M").Id;
        await Client.Respirator_CreateAsync(new RespiratorModel { _tenantId = org.TenantId, ManufacturerId = maker, Model = "6000", Style = "Half", Description = "", FitFactorPassLevel = 100 });
        var protocolId = await Client.Protocol_CreateAsync(new ProtocolModel { Name = "OSHA", Algorithm = ProtocolAlgorithm.Type1,
            TestingPeriod = 12, AmbientPurge = 4, AmbientSample = 5, MaskPurge = 11, Custom = true });
        foreach (var exercise in new[] { "Normal Breathing", "Deep Breathing", "Head Side to Side" })
            await Client.Protocol_CreateExerciseAsync(new ProtocolExerciseModel { Name = exercise, MaskSample = 60, ProtocolId = protocolId });

        // The 802x file has Y/N flags and no Information table, the 803x file BOOLEAN flags and one.
        foreach (var generation in new[] { "2", "3" })
        {
            // Both generations are imported in turn into the same program. Their ids end in the
            // generation digit, for example M0012 for "2", so each pass finds only its own people.
            var name = $"t80{generation}x.mdb";
            var bytes = System.IO.File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data", name));
            var tried = await Client.Import_TryImportDBFileAsync(File(name, bytes), name);
            Assert.Equal((ImportResult.Success, 2, 1), (tried.Result, tried.PeopleAdded, tried.TestsAdded));
            var imported = await Client.Import_ImportDBFileAsync(File(name, bytes), name);

            Assert.Equal((2, 1), (imported.PeopleAdded, imported.TestsAdded));
            var people = await Client.Person_GetSummaryAsync();
            Assert.Contains(people, p => p.EmployeeId == $"M002{generation}");
            var test = (await Client.FitTest_ListForUserAsync(people.Single(p => p.EmployeeId == $"M001{generation}").Id)).Single();
            Assert.Equal(new DateTime(2019, 3, 14, 9, 26, 53), test.ExamDate.DateTime);
            // The three exercises' fit factors come through in order.
            Assert.Equal([151, 152, 153], test.Exercises.Select(e => e.FitFactor));
        }
        // The converter and the file's copies are kept in the home's roaming data folder, which the start made.
        Assert.True(System.IO.File.Exists(Path.Combine(program.Home, ".config", "Melnelix", "access-export-0.2.0.jar")));
    }

    [Fact]
    public async Task CleanAndFullCopiesSavedFromTheExportDialogAreImportedAgain()
    {
        // The person comes in through an .mfdb import, so they have one fit test on this test's
        // protocol.
        await Client.Import_RunImportMfdbAsync(Mfdb("X" + tag));
        var person = (await Client.Person_GetSummaryAsync()).Single(p => p.EmployeeId == "X" + tag);
        await Client.User_CreateUserAsync("Ann", "Op" + tag, "");
        var (ui, page, _) = ProgramUi.OpenAt(app.Services, new MemoryLocalStorage(), "/importdata");
        using var _ = ui;

        // The copy is saved where the save dialog puts it (the stand-in: the user's Downloads folder).
        var downloads = Path.Combine(program.Home, "Downloads");
        // Each export clears Downloads first, so the single file left afterwards is this copy.
        string Export(string copy)
        {
            if (Directory.Exists(downloads))
                Directory.Delete(downloads, true);
            page.WaitForElement($"button:contains('{copy}')").Click();
            page.WaitForAssertion(() => page.FindAll("button").Last(b => b.TextContent.Trim() == "Export").Click(), TimeSpan.FromSeconds(10));
            page.WaitForAssertion(() => page.FindAll("button").Last(b => b.TextContent.Trim() == "Done").Click(), TimeSpan.FromSeconds(10));
            return System.IO.File.ReadAllText(Directory.GetFiles(downloads).Single());
        }
        var clean = Export("Clean Copy");
        var full = Export("Full Copy");
        // The clean copy holds no fit tests, while the full copy holds this person's one test.
        Assert.Empty(JsonSerializer.Deserialize<Mfdb>(clean)!.FitTest_Data);
        Assert.Single(JsonSerializer.Deserialize<Mfdb>(full)!.FitTest_Data, t => t.IdNumber == "X" + tag && t.ProtocolName == "Protocol " + tag);

        // Imported again after the person was deleted here: they come back, and their test stays single.
        Assert.True(await Client.Person_DeleteAsync(person.Id));
        // Importing the clean copy brings the deleted person back under the same id.
        Assert.Equal(ImportResult.Success, (await Client.Import_RunImportMfdbAsync(clean)).Result);
        Assert.Contains(await Client.Person_GetSummaryAsync(), p => p.Id == person.Id);
        var fromFull = await Client.Import_RunImportMfdbAsync(full);
        // The full copy then adds no test, and the person keeps a single one.
        Assert.Equal((ImportResult.Success, 0), (fromFull.Result, fromFull.TestsAdded));
        Assert.Single(await Client.FitTest_ListForUserAsync(person.Id));
    }

    [Fact]
    public async Task AStartBacksUpTheDataOnlyWhenItChangedSinceTheLastStart()
    {
        // A home of its own, so that no other test's session changes the data between the starts.
        using var fresh = new ProgramStart();
        // The number of the newest archive (the oldest are pruned past ten).
        int Archives() => Directory.GetFiles(Path.Combine(fresh.DataFolder, "Backups"), "Archive*.zip").Max(f => int.Parse(Path.GetFileNameWithoutExtension(f)["Archive".Length..]));
        // The first start leaves at least one archive; a second start with no change in between
        // must not raise the newest number.
        using (fresh.Start()) { }
        int archives = Archives();
        using (fresh.Start()) { }
        Assert.Equal(archives, Archives());

        // A session that creates a person changes the data, so the next start raises the newest
        // archive number by exactly one.
        using (var session = fresh.Start())
            await session.Services.GetRequiredService<BaseClientFactory>().GetClient()
                .Person_CreateAsync(new ManagePersonModel { FirstName = "Bo", LastName = tag, Company = "Acme", Location = "" });
        using (fresh.Start()) { }
        Assert.Equal(archives + 1, Archives());
    }

    [Fact]
    public async Task AStartWithoutCurrentDataCopiesTheDataAndFilesOfTheOldPlace()
    {
        await Client.Person_CreateAsync(new ManagePersonModel { FirstName = "Old", LastName = tag, Company = "Acme", Location = "" });
        // A second program whose home has no current data, only an old-place folder under
        // .config/Melnelix.
        using var other = new ProgramStart();
        var old = Directory.CreateDirectory(Path.Combine(other.Home, ".config", "Melnelix")).FullName;
        // VACUUM INTO writes a full copy of the shared program's database to the old place;
        // Pooling=false closes the file together with the connection.
        using (var db = new SqliteConnection($"Data Source={Path.Combine(program.DataFolder, "Data", "Melnelix.db")};Pooling=false"))
        {
            db.Open();
            using var copy = db.CreateCommand();
            copy.CommandText = "VACUUM INTO $path";
            copy.Parameters.AddWithValue("$path", Path.Combine(old, "Melnelix.db"));
            copy.ExecuteNonQuery();
        }
        // A loose file next to the database checks that other files are copied too.
        System.IO.File.WriteAllText(Path.Combine(old, "notes.txt"), tag);

        using (other.Start()) { }
        // The new program's Persons count must equal the source's, and notes.txt must land in its
        // Data folder.
        Assert.Equal(program.Count("Persons"), other.Count("Persons"));
        Assert.Equal(tag, System.IO.File.ReadAllText(Path.Combine(other.DataFolder, "Data", "notes.txt")));
    }
}
