/*
 * Creates a custom protocol with two exercises for organization 1, adds it to the organization's
 * selected protocols, then soft-deletes it. The custom flag, the exercise order and the total
 * protocol count are checked before the delete; after it, the organization's list must no longer
 * show the protocol.
 */
using Domain.Models.Protocol;
using Domain.Services;

namespace Domain.Tests;

public class ProtocolTests
{
    private static readonly CancellationToken ct = CancellationToken.None;

    [Fact]
    public async Task CustomProtocolIsCreatedWithExercisesListedAndSoftDeleted()
    {
        using var db = new TestDatabase().Start();
        var protocols = db.Get<ProtocolService>();
        var exercises = new List<ProtocolExerciseModel> { new() { Name = "Normal breathing", MaskSample = 30, Order = 1 }, new() { Name = "Bending", MaskSample = 30, Order = 2 } };
        int id = await protocols.CreateFromModel(1, new ProtocolModel { Name = "Site fast", AmbientPurge = 4, AmbientSample = 5, MaskPurge = 11, Exercises = exercises }, ct);

        var created = Assert.Single(await db.Get<ProtocolService>().ListOfModelsForOrg(1, ct), p => p.Id == id);
        Assert.True(created.Custom);
        // Sorting by Order gives the exercises back in the order they were given.
        Assert.Equal(new[] { "Normal breathing", "Bending" }, created.Exercises!.OrderBy(e => e.Order).Select(e => e.Name));
        // Seventeen protocols in all: the seeded ones plus the new custom one.
        Assert.Equal(17, (await db.Get<ProtocolService>().ListOfModels(ct)).Count);
        var organizations = db.Get<OrganizationService>();
        var settings = await organizations.GetSettings(1, ct);
        settings.SelectedProtocols = settings.SelectedProtocols!.Append(new SelectProtocolModel { Id = id }).ToList();
        await organizations.UpdateSettings(settings, ct);

        // Soft-deleting protocol 1 returns false, while the custom protocol returns true.
        Assert.False(await protocols.SoftDelete(1, ct));
        Assert.True(await protocols.SoftDelete(id, ct));
        // Afterwards the list holds neither the deleted protocol nor any entry with Id 0.
        Assert.DoesNotContain(await db.Get<ProtocolService>().ListOfModelsForOrg(1, ct), p => p.Id == id || p.Id == 0);
    }
}
