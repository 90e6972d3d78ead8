/*
 * Runs a respirator through RespiratorService against a freshly started test database: creating a
 * manufacturer and a model, refusing a duplicate model, archiving and restoring it, and adding and
 * deleting a size. The tenant comes from the seeded organization with id 1, and every call passes
 * it.
 */
using Domain.Models.Respirator;
using Domain.Services;

namespace Domain.Tests;

public class RespiratorTests
{
    private static readonly CancellationToken ct = CancellationToken.None;

    [Fact]
    public async Task RespiratorIsCreatedListedArchivedAndRestoredWithSizes()
    {
        using var db = new TestDatabase().Start();
        int? tenant = (await db.Get<OrganizationService>().GetCurrentOrgInfo(1)).TenantId;
        var respirators = db.Get<RespiratorService>();

        // The seed gives three manufacturers before this test adds one.
        Assert.Equal(3, (await respirators.ListManufacturersByModel(tenant, ct)).Count);
        int manufacturerId = await respirators.CreateManufacturerModel(new RespiratorManufacturerModel { Name = "Moldex", _tenantId = tenant }, ct);
        var model = new RespiratorModel { Model = "2200", Style = "FFP2", ManufacturerId = manufacturerId, FitFactorPassLevel = 100, _tenantId = tenant };
        int? id = await respirators.CreateFromModel(model, ct);
        // A second CreateFromModel with the same model, style and manufacturer gives null, so the
        // duplicate is refused and no id is handed out.
        Assert.Null(await respirators.CreateFromModel(model, ct));
        Assert.Equal("Moldex", Assert.Single(await respirators.ListOfModel(tenant, ct), r => r.Id == id).Manufacturer!.Name);

        await respirators.Archive(tenant, id!.Value, ct);
        Assert.DoesNotContain(await db.Get<RespiratorService>().ListOfModel(tenant, ct), r => r.Id == id);
        Assert.Contains(await db.Get<RespiratorService>().ArchivedListOfModel(tenant, ct), r => r.Id == id);
        // UnArchiveRespirator finds the archived respirator by model name and manufacturer id, and
        // must give back the id it was created with.
        Assert.Equal(id, await db.Get<RespiratorService>().UnArchiveRespirator("2200", manufacturerId, tenant, ct));
        Assert.Contains(await db.Get<RespiratorService>().ListOfModel(tenant, ct), r => r.Id == id);

        // Medium is among the seeded sizes; XL is added, then removed, with DeleteRespiratorSize
        // reporting true.
        Assert.Contains("Medium", await respirators.GetRespiratorSizes(tenant, ct));
        await respirators.AddRespiratorSize("XL", tenant, ct);
        Assert.Contains("XL", await respirators.GetRespiratorSizes(tenant, ct));
        Assert.True(await respirators.DeleteRespiratorSize("XL", tenant, ct));
        Assert.DoesNotContain("XL", await respirators.GetRespiratorSizes(tenant, ct));
    }
}
