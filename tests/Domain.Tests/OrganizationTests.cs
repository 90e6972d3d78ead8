/*
 * Adds a region, changes organization 1's selected regions and protocols, creates a
 * sub-organization and marks setup finished, checking the stored result after each step. The
 * sub-organization must inherit the parent's selected respirators, and the setup flag must read
 * false before the update and true after.
 */
using Domain.Models.Organization;
using Domain.Models.Protocol;
using Domain.Models.Region;
using Domain.Services;

namespace Domain.Tests;

public class OrganizationTests
{
    private static readonly CancellationToken ct = CancellationToken.None;

    [Fact]
    public async Task SettingsAreUpdatedSubOrganizationCreatedAndSetupFinished()
    {
        using var db = new TestDatabase().Start();
        var regions = db.Get<RegionService>();
        var region = await regions.CreateFromModel(new SelectRegionModel { Name = "Mexico", ExternalCode = "484" }, ct);
        // Six regions: the new one plus the seeded ones.
        Assert.Equal(6, (await db.Get<RegionService>().ListOfModel(ct))!.Count);

        var orgs = db.Get<OrganizationService>();
        Assert.False(await orgs.isFinishedSetUpOrg(1));
        var settings = await orgs.GetSettings(1, ct);
        // A new organization starts with exactly one selected respirator.
        Assert.Single(settings.SelectedRespirators!);
        settings.SelectedRegions!.Add(region);
        settings.SelectedProtocols!.Add(new SelectProtocolModel { Id = 2 });
        var updated = await db.Get<OrganizationService>().UpdateSettings(settings, ct);
        // Order sorts the ids, so the check does not depend on storage order; region 1 and
        // protocol 1 were already selected.
        Assert.Equal(new[] { 1, region.Id }, updated.SelectedRegions!.Select(r => r.Id).Order());
        Assert.Equal(new[] { 1, 2 }, updated.SelectedProtocols!.Select(p => p.Id).Order());

        Assert.True(await db.Get<OrganizationService>().CreateSubOrg(1, new CreateSuborgModel { Name = "North site" }, ct));
        // The parent's settings list exactly one sub-organization, the one just created.
        var sub = Assert.Single((await db.Get<OrganizationService>().GetSettings(1, ct)).Organizations);
        var subSettings = await db.Get<OrganizationService>().GetSettings(sub.Id, ct);
        Assert.Equal(("North site", true), (subSettings.Name, subSettings.IsSuborg));
        // The sub-organization gets the same respirators as its parent.
        Assert.Equal(updated.SelectedRespirators!.Select(r => r.Id), subSettings.SelectedRespirators!.Select(r => r.Id));

        await db.Get<OrganizationService>().UpdateisFinishedOrg(1, ct);
        Assert.True(await db.Get<OrganizationService>().isFinishedSetUpOrg(1));
    }
}
