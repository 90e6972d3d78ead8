/*
 * Unit tests of the shared library: encryption round trips, QR code images, CSV person import,
 * import from legacy SQLite files that LegacyDb builds from each context's own mapping, legacy
 * date parsing, and per-column pass flags.
 */
using System.Text;
using AccessUtils;
using DBManFitTest;
using Newtonsoft.Json;
using SharedLib.Import;
using SharedLib.Import.Implementations.CSV;
using SharedLib.Import.Implementations.TELDEVIA;
using SharedLib.QR;
using SharedLib.Security;
using Taldetra;

namespace SharedLib.Tests;

public class SharedLibTests
{
    /// <summary>
    /// A file name in the temp folder made unique by a GUID.
    /// </summary>
    static string TempFile(string ext) => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ext);

    /// <summary>
    /// FileType is the extension including its dot, for example ".csv".
    /// </summary>
    static ImportFile File(string name, byte[] bytes) =>
        new ImportFile { Name = name, FileType = Path.GetExtension(name), Content = new MemoryStream(bytes) };

    [Fact]
    public void EncryptedTextDecryptsToItself()
    {
        var secret = SymmetricalEncryption.Encrypt("Fit test 42 · ü");
        Assert.NotEqual("Fit test 42 · ü", secret);
        Assert.Equal("Fit test 42 · ü", SymmetricalEncryption.Decrypt(secret));
        // Assert.Throws checks the exact type, so text that is not a cipher text must raise a
        // plain Exception.
        Assert.Throws<Exception>(() => SymmetricalEncryption.Decrypt("not a cipher text"));
    }

    [Fact]
    public void QrCodeIsAPngImage()
    {
        var png = new QRCodes().GeneratePng("https://example.org/fittest/42");
        // Every PNG file starts with the byte 0x89 followed by "PNG".
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
    }

    [Fact]
    public void CsvPeopleAreReadWhateverTheHeaderCaseAndSpacing()
    {
        // The headers carry padding spaces and mixed case, and Ann's middle name is empty.
        var csv = " First Name ,LAST NAME,Middle Name,Id Number,Medical Clearance,Date Of Birth,Company,Mask Size\n" +
                  "Ann,Lee,,E1,true,1990-02-03,Acme,M\n" +
                  "Bob,Ray,J,E2,false,1985-07-08,Acme,L\n";
        var people = new CSV_PersonImporter().Import(File("people.csv", Encoding.UTF8.GetBytes(csv))).Persons;
        Assert.Equal(new[] { "Ann Lee E1 True", "Bob Ray E2 False" },
            people.Select(p => $"{p.FirstName} {p.LastName} {p.IdNumber} {p.MedicalClearance}"));
        Assert.Equal(new DateTime(1985, 7, 8), people[1].DateOfBirth!.Value.Date);

        // Bytes that cannot be read as CSV must give an empty list of people, not an exception.
        var unreadable = new byte[] { 0xFF, 0x00, 0x22, 0x0A, 0x22, 0x22, 0x00 };
        Assert.Empty(new CSV_PersonImporter().Import(File("broken.csv", unreadable)).Persons);
    }

    [Fact]
    public void Teldevia804xFileGivesPeopleAndFitTests()
    {
        var path = TempFile(".db");
        using (var db = new TaldetraContext(path))
        {
            // Keys must match the column names the context maps. LegacyDb looks them up
            // case-sensitively and fills every other column with NULL or zero.
            LegacyDb.Insert(db, typeof(People), new() { ["firstName"] = "Ann", ["lastName"] = "Lee", ["idNumber"] = "E1" });
            LegacyDb.Insert(db, typeof(FitTest), new()
            {
                ["idNumber"] = "E1", ["maskManufacturer"] = "3M", ["maskModel"] = "8210", ["protocolName"] = "OSHA",
                ["testDate"] = "2024-05-06 07:08:09", ["overallFf"] = 250.0,
                ["exercise1"] = "Normal Breathing", ["fitFactor1"] = 300.0, ["pass1"] = true,
                ["exercise2"] = "Deep Breathing", ["fitFactor2"] = 90.0, ["pass2"] = false,
            });
        }
        // The file is read only after the context above is disposed.
        var data = new TELDEVIA_804xImporter().Import(File("old.db", System.IO.File.ReadAllBytes(path)));
        Assert.Equal("Ann Lee E1", string.Join(",", data.Persons.Select(p => $"{p.FirstName} {p.LastName} {p.IdNumber}")));
        var test = Assert.Single(data.FitTests);
        // The respirator is identified by manufacturer and model joined with "|||": "3M" and
        // "8210" give "3M|||8210".
        Assert.Equal(("E1", "3M|||8210", "OSHA", 250.0), (test.ExternalPersonId, test.ExternalRespiratorId, test.ExternalProtocolId, test.OverallFitFactor));
        Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), test.ExamDate.DateTime);
        // Each numbered group of columns (exerciseN, fitFactorN, passN) becomes one exercise. A
        // fit factor of 300.0 prints as "300".
        Assert.Equal(new[] { "Normal Breathing 300 True", "Deep Breathing 90 False" },
            test.Exercises.Select(e => $"{e.ExternalProtocolExerciseId} {e.FitFactor} {e.Pass}"));
    }

    [Fact]
    public void Teldevia804xFitTestWithoutADateIsImportedOnAMachineAheadOfUtc()
    {
        var zone = Environment.GetEnvironmentVariable("TZ");
        // A zone ahead of UTC. Clearing the cache makes TimeZoneInfo.Local pick up the new TZ.
        Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
        TimeZoneInfo.ClearCachedData();
        try
        {
            var path = TempFile(".db");
            using (var db = new TaldetraContext(path))
            {
                LegacyDb.Insert(db, typeof(People), new() { ["firstName"] = "Ann", ["lastName"] = "Lee", ["idNumber"] = "E1" });
                LegacyDb.Insert(db, typeof(FitTest), new() { ["idNumber"] = "E1", ["maskManufacturer"] = "3M", ["maskModel"] = "8210", ["overallFf"] = 250.0 });
            }
            var test = Assert.Single(new TELDEVIA_804xImporter().Import(File("undated.db", System.IO.File.ReadAllBytes(path))).FitTests);
            // A fit test with no date is still imported, with DateTimeOffset.MinValue as its exam
            // date.
            Assert.Equal(DateTimeOffset.MinValue, test.ExamDate);
        }
        finally
        {
            // The finally block restores the earlier TZ (or removes it if it was unset), so later
            // tests see the machine's zone again.
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Theory]
    [InlineData("2023-04-05 10:11:12", 10)]
    [InlineData("2023-04-05", 0)]
    public void LegacyPersonReadsEachDateFormat(string text, int hour)
    {
        var person = JsonConvert.DeserializeObject<People>($"{{\"FirstName\":\"Ann\",\"TestDate\":\"{text}\"}}");
        // With date-only text the time is midnight: "2023-04-05" gives 2023-04-05 00:00:00.
        Assert.Equal(new DateTime(2023, 4, 5, hour, hour == 0 ? 0 : 11, hour == 0 ? 0 : 12), person!.TestDate);
        // A day/month text with slashes fits neither format and must throw.
        Assert.Throws<JsonException>(() => JsonConvert.DeserializeObject<People>("{\"TestDate\":\"05/04/2023\"}"));
    }

    [Fact]
    public void Access802xFitTestReadsEachPassFromItsOwnColumn()
    {
        var path = TempFile(".db");
        using (var db = new Teldevia802xConversionContext(path))
        {
            // The upper-case keys are the column names this context maps.
            var row = new Dictionary<string, object> { ["IDNUMBER"] = "E1", ["TESTDATE"] = 1700000000000L };
            for (int i = 1; i <= 12; i++)
                row["PASS" + i] = i % 2 == 1 ? "Y" : "N";
            LegacyDb.Insert(db, typeof(FitTest), row);
        }
        using var read = new Teldevia802xConversionContext(path);
        var test = read.FitTests.Single();
        // Each PassN property is read by reflection and must be true exactly when N is odd.
        Assert.Equal(Enumerable.Range(1, 12).Select(i => (bool?)(i % 2 == 1)),
            Enumerable.Range(1, 12).Select(i => (bool?)typeof(FitTest).GetProperty("Pass" + i)!.GetValue(test)));
    }
}
