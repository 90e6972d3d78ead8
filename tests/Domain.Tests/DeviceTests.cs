/*
 * Creates a device record, finds it again by serial number, then adds a failing check dated
 * yesterday and a passing one dated today under organization 1's tenant. The checks are expected
 * to be listed for that tenant only, with the passing check as the latest.
 */
using Domain.Entities;
using Domain.Models.Device;
using Domain.Models.ValidationCheck;
using Domain.Services;

namespace Domain.Tests;

public class DeviceTests
{
    private static readonly CancellationToken ct = CancellationToken.None;

    [Fact]
    public async Task DeviceIsFoundBySerialAndItsChecksListedByTenant()
    {
        using var db = new TestDatabase().Start();
        var created = await db.Get<RenneRixService>().Create(new ManageDeviceModel { SerialNumber = "8048-1234", Model = RenneRixModel.Pro, Nickname = "Lab" }, ct);
        var device = await db.Get<RenneRixService>().Get("8048-1234", ct);
        Assert.Equal((created.Id, "Lab"), (device.Id, device.Nickname));

        int? tenant = await db.Get<OrganizationService>().GetCurrentOrgsTenantId(1);
        var checks = db.Get<ValidationCheckService>();
        await checks.Create(new ValidationCheckModel { DeviceId = device.Id, CheckDate = DateTimeOffset.Now.AddDays(-1), Pass = false }, tenant, ct);
        await checks.Create(new ValidationCheckModel { DeviceId = device.Id, CheckDate = DateTimeOffset.Now, Pass = true, MaximumFitFactor = 10000 }, tenant, ct);

        Assert.Equal(2, (await db.Get<ValidationCheckService>().ListByTenant(tenant)).Count);
        // The latest check returned is the passing one dated now, the only one given a
        // MaximumFitFactor of 10000.
        Assert.Equal(10000, (await db.Get<ValidationCheckService>().GetLatestCheck(device.Id, true)).MaximumFitFactor);
        // Another tenant number sees none of these checks.
        Assert.Empty(await db.Get<ValidationCheckService>().ListByTenant(tenant + 1));
    }
}
