/*
 * Starts a program with a home of its own and opens its window twice over the same storage. The
 * first window lands on the operator settings page, and an operator is then created and set. The
 * second window goes to the dashboard and reads back the same operator id.
 */
using Api.Client.Factories;
using BlazorSharedUI;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using static Host.Tests.ProgramUi;

namespace Host.Tests;

[Collection("program")]
public class FirstRunTests
{
    [Fact]
    public async Task FirstRunAsksForAnOperatorThenShowsTheDashboardAndKeepsTheOperator()
    {
        using var program = new ProgramStart();
        using var app = program.Start();
        var storage = new MemoryLocalStorage();

        var (ui, page, nav) = Open(app.Services, storage);
        // The seeded organization has its name, region and protocol, so its setup counts as finished.
        page.WaitForAssertion(() => Assert.EndsWith("/settings/operator", nav.Uri), TimeSpan.FromSeconds(10));
        var client = app.Services.GetRequiredService<BaseClientFactory>().GetClient();
        var operatorId = await client.User_CreateUserAsync("Ann", "Operator", "");
        // The operator is set through the first window's AppState; only the storage is carried
        // over to the second window.
        await page.InvokeAsync(() => ui.Services.GetRequiredService<IAppState>().SetOperatorId(operatorId));
        ui.Dispose();

        (ui, page, nav) = Open(app.Services, storage);
        page.WaitForAssertion(() => Assert.EndsWith("/dashboard", nav.Uri), TimeSpan.FromSeconds(10));
        Assert.Equal(operatorId, await ui.Services.GetRequiredService<IAppState>().GetOperatorId());
        ui.Dispose();
    }
}
