/*
 * Exercises the fit test service on a started temporary database. A helper creates a person and
 * one passed test on protocol 1. The test then checks four things: the test is listed for that
 * person, the report carries the company and overall fit factor, an unknown id gives no report,
 * and notes and mask size changes persist. Each write is checked by reading the test back through
 * db.Get.
 */
using Domain.Models.FitTest;
using Domain.Models.Person;
using Domain.Services;

namespace Domain.Tests;

public class FitTestTests
{
    private static readonly CancellationToken ct = CancellationToken.None;

    /// <summary>A person with a passed fit test on seeded protocol 1 and respirator 1.</summary>
    internal static async Task<(int personId, FitTestModel test)> CreateTestAsync(TestDatabase db)
    {
        int personId = await db.Get<PersonService>().CreateFromModel(1, new ManagePersonModel { FirstName = "Ann", LastName = "Lee", Company = "Acme" }, ct);
        var protocol = await db.Get<ProtocolService>().GetFromModel(1, ct);
        // Every exercise of the protocol gets a passing result of fit factor 250 for 60 seconds.
        // The report's exercise count is later compared with this list.
        var exercises = protocol.Exercises!.Select(e => new FitTestExerciseModel { ProtocolExerciseId = e.Id, DurationSeconds = 60, FitFactor = 250, Pass = true }).ToList();
        var test = await db.Get<FitTestService>().Create(personId, null, "", 1, null, 1, 3000, 250, null, null, null, "Medium",
            DateTimeOffset.Now, exercises, false, "first", null, null, ct);
        // Callers get the person's id and the created model, whose Id the other tests look up.
        return (personId, test);
    }

    [Fact]
    public async Task FitTestIsCreatedListedReportedAndUpdated()
    {
        using var db = new TestDatabase().Start();
        var (personId, test) = await CreateTestAsync(db);
        var fitTests = db.Get<FitTestService>();

        // Assert.Single also proves that no other test exists for the new person.
        var listed = Assert.Single(await fitTests.ListReportsForUser(personId, ct));
        Assert.Equal(test.Id, listed.Id);

        var report = await fitTests.GetReportWithOrgInfo(1, test.Id, "", "", true, false, ct);
        // "Acme" is the Company given to the person in CreateTestAsync, so the report joins the
        // person's data in.
        Assert.Equal(("Acme", 250d), (report!.CompanyName, report.OverallFitFactor));
        Assert.Equal(test.Exercises.Count, report.Exercises.Count);
        // An id well past the created test's finds nothing, and the call returns null rather than
        // throwing.
        Assert.Null(await fitTests.GetReportWithOrgInfo(1, test.Id + 1000, "", "", true, false, ct));

        Assert.True(await fitTests.UpdateNotes(new FitTestNotesUpdateModel { TestId = test.Id, Notes = "rechecked" }, ct));
        var stored = await db.Get<FitTestService>().Get(test.Id, ct);
        Assert.Equal("rechecked", stored!.Notes);

        // The entity read back is changed and handed whole to Update, then read once more to see
        // the stored value.
        stored.MaskSize = "Large";
        Assert.True(await db.Get<FitTestService>().Update(stored, ct));
        Assert.Equal("Large", (await db.Get<FitTestService>().Get(test.Id, ct))!.MaskSize);
    }
}
