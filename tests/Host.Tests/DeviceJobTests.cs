/*
 * Drives the program's device features against a FitTestDevice process started for each test as a
 * simulator on a loopback port, with the program's Devices:SimulatorUrl set to that address. Each
 * test starts the device with a fit factor, which can later be changed through the device's
 * standard input. It then starts the program from the shared ProgramStart and works either through
 * an AppState built as a window's would be, or through pages rendered by ProgramUi. Everything a
 * test starts goes into owned. Dispose releases owned in reverse order, so the UI contexts and
 * AppStates go first, then the program, and the device process is killed last.
 */
using System.Diagnostics;
using System.Text;
using System.Text.Json;
using Api.Client;
using Api.Client.Factories;
using BlazorSharedUI;
using Bunit;
using Domain.Models.Imports;
using BlazorSharedUI.Pages;
using BlazorSharedUI.Shared;
using BlazorForNative;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using static Host.Tests.ProgramUi;

namespace Host.Tests;

/// <summary>
/// The device jobs of the Devices and New Fit Test pages through the program's AppState, with the
/// stand-in device (stubs/device) started beside it as the README starts it, serving the device
/// simulator's API that the program's setting Devices:SimulatorUrl points at.
/// </summary>
[Collection("program")]
public class DeviceJobTests(ProgramStart program) : IDisposable
{
    /// <summary>
    /// A serial unique to this test, so this test's device, its saved record, and the people and
    /// files named after it can be told apart from other tests' data in the shared program.
    /// </summary>
    readonly string serial = "SIM" + Guid.NewGuid().ToString("N")[..6];
    readonly List<IDisposable> owned = [];
    /// <summary>
    /// Set by StartDevice; GiveFitFactor writes to it, so it can only be used after a device has
    /// been started.
    /// </summary>
    TextWriter deviceInput = null!;

    public void Dispose()
    {
        foreach (var item in Enumerable.Reverse(owned))
            item.Dispose();
    }

    /// <summary>The stand-in device as a simulator on a free loopback port; gives its address.</summary>
    string StartDevice(double fitFactor, params string[] options)
    {
        // Built beside this test project (bin/<Configuration>/<framework>), run as built: "dotnet run" would
        // restore in the home folder the program's tests set.
        var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));
        // Five levels up from this project's output folder bin/<Configuration>/<framework> is the
        // repository root. Parent.Name and Name then pick the device build of the same
        // configuration and framework.
        var root = output.Parent!.Parent!.Parent!.Parent!.Parent!.FullName;
        var dll = Path.Combine(root, "stubs", "device", "bin", output.Parent.Name, output.Name, "FitTestDevice.dll");
        // Port 0 in the simulator address lets the device's host take a free port; the real
        // address is read back from its log. Any extra options, such as --ambient, follow the
        // fixed arguments.
        var device = Process.Start(new ProcessStartInfo("dotnet", [dll,
            "--serial", serial, "--fitfactor", fitFactor.ToString(), "--network", "none", "--simulator", "http://127.0.0.1:0", .. options])
            { RedirectStandardOutput = true, RedirectStandardInput = true })!;
        // Registered at once, so the process is killed at Dispose even if the start times out
        // below.
        owned.Add(new Stop(device));
        deviceInput = device.StandardInput;
        var url = new TaskCompletionSource<string>();
        device.OutputDataReceived += (_, e) =>
        {
            if (e.Data?.Contains("Now listening on: ") == true)
                url.TrySetResult(e.Data[(e.Data.IndexOf("http"))..].Trim());
        };
        // Lines are only raised as events after BeginOutputReadLine, and the handler is attached
        // first, so the listening line cannot be missed.
        device.BeginOutputReadLine();
        // Waits up to two minutes; if no address arrives, the assert fails the test with this
        // message.
        Assert.True(url.Task.Wait(TimeSpan.FromSeconds(120)), "the stand-in device did not start");
        return url.Task.Result;
    }

    /// <summary>A number and Enter in the device's own terminal.</summary>
    void GiveFitFactor(double fitFactor)
    {
        // Flush pushes the line through the redirected stream at once, so the device takes the new
        // value while the test is still running.
        deviceInput.WriteLine(fitFactor);
        deviceInput.Flush();
    }

    /// <summary>
    /// Kill(true) ends the device and any child processes; waiting for the exit before disposing
    /// lets the process go away before the next test starts its own device.
    /// </summary>
    sealed class Stop(Process process) : IDisposable
    {
        public void Dispose()
        {
            process.Kill(true);
            process.WaitForExit();
            process.Dispose();
        }
    }

    /// <summary>The program started with its simulator setting at the stand-in device.</summary>
    WebApplicationFactory<Program> StartProgram(string simulatorUrl)
    {
        // Both the started program and the factory configured from it are owned, so both are
        // disposed at the end of the test.
        var started = program.Start();
        owned.Add(started);
        var app = started.WithWebHostBuilder(b => b
            .UseSetting("Devices:SimulatorUrl", simulatorUrl)
            .UseSetting("Devices:NetworkListenerPort", "0"));
        owned.Add(app);
        return app;
    }

    /// <summary>The AppState a window of the program gets (as ProgramUi.Open builds it).</summary>
    AppState NewAppState(WebApplicationFactory<Program> app, MemoryLocalStorage storage)
    {
        // A bUnit context used only for its NavigationManager; it is owned so it is disposed along
        // with the AppState.
        var ui = new BunitContext();
        owned.Add(ui);
        var state = new AppState(app.Services.GetRequiredService<BaseClientFactory>(), storage,
            ui.Services.GetRequiredService<NavigationManager>(), app.Services.GetRequiredService<IConfiguration>());
        owned.Add(state);
        return state;
    }

    static IClient Client(WebApplicationFactory<Program> app) => app.Services.GetRequiredService<BaseClientFactory>().GetClient();

    /// <summary>The program's window opened (it finds the devices), then the page as the side menu goes there.</summary>
    async Task<(BunitContext Ui, IRenderedComponent<Routes> Page)> OpenAt(WebApplicationFactory<Program> app, string path)
    {
        // A user is created only when none exists, because the program is shared by the collection
        // and an earlier test may already have made one.
        if ((await Client(app).User_GetAllUsersAsync()).Count == 0)
            await Client(app).User_CreateUserAsync("Ann", "Operator", "");
        // The UI context is owned so the window is torn down at Dispose; the third value OpenAt
        // gives is not used here.
        var (ui, page, _) = ProgramUi.OpenAt(app.Services, new MemoryLocalStorage(), path);
        owned.Add(ui);
        return (ui, page);
    }

    [Fact]
    public async Task SimulatorDeviceIsListedOnceAfterRefreshAndRegisteredBySerial()
    {
        // The device reads a fit factor of 150 here, above the pass level of 100 used by the other
        // tests in this class.
        var app = StartProgram(StartDevice(150));
        var state = NewAppState(app, new MemoryLocalStorage());

        // InitDevices finds the device through the simulator address, and it must be listed once
        // by its serial.
        await state.InitDevices();
        Assert.Single(state.ConnectedDevices, d => d.GetInfo().SerialNumber == serial);
        // "Refresh Devices" on the Devices page.
        await state.DeinitDevices();
        // Deinit followed by Init must not leave a second entry for the same device.
        await state.InitDevices();

        Assert.Single(state.ConnectedDevices, d => d.GetInfo().SerialNumber == serial);
        // The device is also saved in the program's data and is found by its serial through the
        // API client.
        var saved = await app.Services.GetRequiredService<BaseClientFactory>().GetClient().RenneRix_GetBySerialAsync(serial);
        Assert.Equal(serial, saved.SerialNumber);
    }

    [Fact]
    public async Task EndOnFitFactorFailIsKeptAndEndsALowFitTestEarly()
    {
        // A device reading 50 against a pass level of 100 fails each exercise.
        var app = StartProgram(StartDevice(50));
        var storage = new MemoryLocalStorage();
        // One AppState writes the setting into the storage, and a second new AppState on the same
        // storage reads it back, so the setting has to survive through the storage and not only in
        // the instance.
        await NewAppState(app, storage).setFitTestSettings(true, 0, 0, 0, 0, 0, false, false, "");
        var state = NewAppState(app, storage);
        Assert.True((await state.getFitTestSettings()).endOnFitFactorFail);
        await state.InitDevices();
        var device = state.ConnectedDevices.Single(d => d.GetInfo().SerialNumber == serial);

        // As NewFitTest starts a test, with three exercises so that the end comes before the last.
        var fitTest = new FitTest(device, false);
        var protocol = new ProtocolModel { Algorithm = ProtocolAlgorithm.UseExerciseAmbients, AmbientPurge = 0, AmbientSample = 1, MaskPurge = 0,
            Exercises = [new() { Name = "normal breathing", MaskSample = 1 }, new() { Name = "deep breathing", MaskSample = 1 }, new() { Name = "talking", MaskSample = 5 }] };
        // Run returns while the test goes on, so completion is polled below.
        fitTest.Run(protocol, new RespiratorModel { FitFactorPassLevel = 100 }, state.FitTestSetting.endOnFitFactorFail, 1000, 30);
        // Polls every 100 ms for at most 100 tries, about ten seconds.
        for (var i = 0; i < 100 && !fitTest.Completed; i++)
            await Task.Delay(100);

        // Completed together with FailedEarly and Failed means the run ended itself on the low fit
        // factor instead of going through all exercises.
        Assert.True(fitTest.Completed);
        Assert.True(fitTest.FailedEarly);
        Assert.True(fitTest.Failed);
    }

    [Fact]
    public async Task AFitTestOnTheDeviceIsSavedAsPassedOrFailedAndAStoppedOneSavesNothing()
    {
        // Three runs go through the NewFitTest page: one at 150 that passes, one after the device
        // is switched to 50 that fails, and one stopped mid-run that saves nothing.
        var app = StartProgram(StartDevice(150));
        var client = Client(app);
        await client.Person_CreateAsync(new ManagePersonModel { FirstName = "Fay", LastName = serial, Company = "Acme", Location = "" });
        var person = (await client.Person_GetSummaryAsync()).Single(p => p.Name.Contains(serial));
        // The choices NewFitTest offers: the respirators selected in the organization settings.
        var settings = await client.Settings_GetOrganizationSettingsAsync();
        // The respirator must both have a pass level of 100 and be among the organization's
        // selected respirators; First throws if none qualifies.
        var respirator = (await client.Respirator_ListAsync()).First(r => r.FitFactorPassLevel == 100 && settings.SelectedRespirators.Any(s => s.Id == r.Id));
        // A custom protocol with two exercises of one mask sample each keeps each run short, and
        // its name carries the serial so it is new for this test.
        var protocolId = await client.Protocol_CreateAsync(new ProtocolModel { Name = "Quick " + serial, Algorithm = ProtocolAlgorithm.UseExerciseAmbients,
            TestingPeriod = 12, AmbientSample = 1, Custom = true });
        foreach (var name in new[] { "Normal breathing", "Deep breathing" })
            await client.Protocol_CreateExerciseAsync(new ProtocolExerciseModel { Name = name, MaskSample = 1, ProtocolId = protocolId });
        var protocol = await client.Protocol_GetAsync(protocolId);
        var (_, page) = await OpenAt(app, "/newfittest");
        var newFitTest = page.WaitForComponent<NewFitTest>();

        // A card with the person, respirator and size, protocol and device chosen, started.
        NewFitTest.NewFitTestData Start()
        {
            // Only this test's device is connected to the program, so Single picks it; the card is
            // handed to StartTest on the renderer's dispatcher.
            var card = new NewFitTest.NewFitTestData { TestPerson = person, TestRespirator = respirator, RespiratorDetails = new() { Size = "M" },
                TestProtocol = protocol, TestDevice = newFitTest.Instance.ConnectedDevices.Single(), TestNote = "Note " + serial };
            // Not awaited: StartTest keeps running while the test watches the card's fields.
            newFitTest.InvokeAsync(() => newFitTest.Instance.StartTest(card));
            return card;
        }
        var passed = Start();
        // The wait ends once fitTestId on the card is no longer 0, up to sixty seconds, and only
        // then is the next run started.
        page.WaitForAssertion(() => Assert.NotEqual(0, passed.fitTestId), TimeSpan.FromSeconds(60));
        // The device reads 50 from now on, so the second run falls below the pass level of 100.
        GiveFitFactor(50);
        var failed = Start();
        page.WaitForAssertion(() => Assert.NotEqual(0, failed.fitTestId), TimeSpan.FromSeconds(60));

        // Each reading of the first run lies near 150, between 140 and 160.
        Assert.All(passed.FitFactors, f => Assert.InRange(f!.Value, 140, 160));
        Assert.Equal((true, false), (passed.TestPassed, failed.TestPassed));
        var saved = (await client.FitTest_ListForUserAsync(person.Id)).OrderBy(t => t.Id).ToList();
        // Overall fit factors are divided by ten and rounded, so about 150 gives 15 and about 50
        // gives 5. Both saved tests carry the note and two exercises.
        Assert.Equal([(15d, "Note " + serial, 2), (5d, "Note " + serial, 2)], saved.Select(t => (Math.Round(t.OverallFitFactor / 10), t.Notes, t.Exercises.Count)));

        // The card holds this same protocol object, so a first mask sample of 30 gives time to
        // stop the run while an exercise is named.
        protocol.Exercises[0].MaskSample = 30;
        var stopped = Start();
        // A set ExerciseName shows the run is under way before StopTest is called.
        page.WaitForAssertion(() => Assert.NotNull(stopped.ExerciseName), TimeSpan.FromSeconds(30));
        await newFitTest.InvokeAsync(() => newFitTest.Instance.StopTest(stopped));
        page.WaitForAssertion(() => Assert.False(stopped.TestInProgress), TimeSpan.FromSeconds(10));
        // Still two saved tests, so the stopped run added none.
        Assert.Equal(2, (await client.FitTest_ListForUserAsync(person.Id)).Count);
    }

    [Fact]
    public async Task RealtimeGraphsTheFitFactorThenTheConcentrationAndStops()
    {
        var app = StartProgram(StartDevice(150));
        var (ui, page) = await OpenAt(app, "/realtime");
        // Collects every value passed to realtimeBatchUpdateData, whose first argument is a
        // dictionary of points, across all recorded calls.
        IEnumerable<float> Graphed() => ui.JSInterop.Invocations["realtimeBatchUpdateData"].SelectMany(i => ((Dictionary<int, float>)i.Arguments[0]!).Values);

        Press(page, "Start");
        // With the device at 150 the graph shows the fit factor, so a value between 140 and 160
        // must appear within forty seconds.
        page.WaitForAssertion(() => Assert.Contains(Graphed(), v => v is > 140 and < 160), TimeSpan.FromSeconds(40));
        // The concentration read through the mask tube: the ambient divided by the fit factor.
        Press(page, "Ambient Concentration");
        // The switch is seen once a value between 30 and 37 is graphed, a range that does not
        // overlap the fit factor range above.
        page.WaitForAssertion(() => Assert.Contains(Graphed(), v => v is > 30 and < 37), TimeSpan.FromSeconds(40));
        Press(page, "Stop");
        page.WaitForElement("button:contains('Start')");
        // The count after Stop is taken and checked again after 1.5 seconds; any growth would mean
        // points were still being sent.
        var graphed = Graphed().Count();
        await Task.Delay(1500);
        Assert.Equal(graphed, Graphed().Count());

        // Leaving the page while it runs, and confirming, ends the run and frees the organization switch.
        Press(page, "Start");
        page.WaitForAssertion(() => Assert.True(Graphed().Count() > graphed), TimeSpan.FromSeconds(40));
        // Leaving during a run calls the JS confirm, which this setup answers with true.
        ui.JSInterop.Setup<bool>("confirm", _ => true).SetResult(true);
        await page.InvokeAsync(() => ui.Services.GetRequiredService<NavigationManager>().NavigateTo("/people"));
        // orgSwitchIsDisabled turning false shows the run ended when the page was left; the count
        // check after it shows that no more points arrive.
        page.WaitForAssertion(() => Assert.False(ui.Services.GetRequiredService<IAppState>().orgSwitchIsDisabled), TimeSpan.FromSeconds(10));
        graphed = Graphed().Count();
        await Task.Delay(1500);
        Assert.Equal(graphed, Graphed().Count());
    }

    /// <summary>The validation check saved for the device, as the validation history lists it.</summary>
    ValidationCheckModel Saved(WebApplicationFactory<Program> app, IRenderedComponent<Routes> page, int seconds)
    {
        // Blocking .Result calls keep the helper synchronous, so the lookup can be retried inside
        // WaitForAssertion.
        var device = Client(app).RenneRix_GetBySerialAsync(serial).Result;
        ValidationCheckModel? check = null;
        // Retried until exactly one check for this device is listed, for up to the given number of
        // seconds; the assignment inside the lambda carries the match out.
        page.WaitForAssertion(() => check = Assert.Single(Client(app).ValidationCheck_ListByTenantAsync().Result, c => c.DeviceId == device.Id), TimeSpan.FromSeconds(seconds));
        return check!;
    }

    [Fact]
    public async Task AValidationCheckRunsItsThreeStagesAndIsSaved()
    {
        // The open sample tube: the particle check reads the ambient.
        var app = StartProgram(StartDevice(1));
        var (_, page) = await OpenAt(app, "/validation");
        Press(page, "Start");
        // The zero filter for the zero and maximum fit factor checks.
        Press(page, "Continue", 60);
        // The device's new fit factor is typed into its terminal while the page waits after
        // Continue.
        GiveFitFactor(100000);

        var check = Saved(app, page, 120);
        // ParticleCount divided by 100 and rounded must be 50, so about 5000. MaximumFitFactor
        // divided by 10000 must be 10, so about the 100000 given to the device.
        Assert.Equal((true, 50, 10), (check.Pass, (int)Math.Round(check.ParticleCount / 100d), (int)Math.Round(check.MaximumFitFactor / 10000)));
    }

    [Fact]
    public async Task AValidationCheckUsesTheParticleLevelOfItsSettings()
    {
        // The device's ambient is set to 1500 with --ambient, under the 2000 entered as the
        // particle level below, and the saved check must not pass.
        var app = StartProgram(StartDevice(1, "--ambient", "1500"));
        var (_, page) = await OpenAt(app, "/validation");
        Press(page, "Settings");
        // Retried until the settings form has rendered the identifier input.
        page.WaitForAssertion(() => page.Find("input#identifier").Change("2000"));
        // Save, the submit button of the settings form.
        page.Find("input#identifier").Closest("form")!.Submit();
        Press(page, "Start");

        Assert.False(Saved(app, page, 60).Pass);
    }

    [Fact]
    public async Task PeopleChosenForASyncAreWrittenToTheDeviceAndReadBack()
    {
        var app = StartProgram(StartDevice(150));
        foreach (var first in new[] { "Gil", "Hal" })
            await Client(app).Person_CreateAsync(new ManagePersonModel { FirstName = first, LastName = serial, IdNumber = first + serial, Company = "Acme", Location = "" });
        var (ui, page) = await OpenAt(app, "/devices");
        // The ellipsis icon's parent button opens the device's menu, which holds Sync Data.
        page.WaitForAssertion(() => page.Find("button i.fa-ellipsis-v").ParentElement!.Click());
        Press(page, "Sync Data");
        // The third radio and the "0 Selected" input open the people picker; the search narrows it
        // to this test's Gil, whose row checkbox is ticked.
        page.WaitForAssertion(() => page.Find("#radio3").Change(true));
        page.WaitForAssertion(() => page.Find("input[placeholder='0 Selected']").Click());
        page.WaitForAssertion(() => page.FindAll("#inputSearch").Last().Input("Gil " + serial));
        page.WaitForAssertion(() => page.FindAll("tr").Last(r => r.TextContent.Contains("Gil")).QuerySelector("input[type=checkbox]")!.Change(true));
        Press(page, "Done");
        // The sync is named after the serial, so the device's list can be searched for
        // Sync<serial>.mfdb.
        page.WaitForAssertion(() => page.Find("#inputName").Change("Sync" + serial));
        Press(page, "Sync");
        // DataSyncCompleteModal appearing marks the sync as done before the device is read.
        page.WaitForAssertion(() => page.FindComponent<DataSyncCompleteModal>());

        var device = ui.Services.GetRequiredService<IAppState>().ConnectedDevices.Single();
        // The database is read back from the device itself and must hold Gil but not Hal, who was
        // not chosen.
        var db = await device.ReadDB((await device.GetDBList()).Single(d => d.FileName == "Sync" + serial + ".mfdb"));
        Assert.Contains("Gil", db.Data);
        Assert.DoesNotContain("Hal", db.Data);
    }

    [Fact]
    public async Task ADatabaseOnTheDeviceIsListedAndImported()
    {
        var app = StartProgram(StartDevice(150));
        var (ui, page) = await OpenAt(app, "/importdata");
        var name = "Site" + serial + ".mfdb";
        // A one-person .mfdb is written straight to the device with WriteDB, so the import page
        // has a database to list.
        var mfdb = JsonSerializer.Serialize(new Mfdb { People_Data = [new MfdbPerson { IdNumber = "D" + serial, FirstName = "Ida", LastName = serial }] });
        Assert.True(await ui.Services.GetRequiredService<IAppState>().ConnectedDevices.Single().WriteDB(name, Encoding.UTF8.GetBytes(mfdb)));

        Press(page, "Begin Import");
        page.WaitForElement("button:contains('Choose from devices')").Click();
        page.WaitForAssertion(() => page.Find("#device").Change(serial));
        // Waits until the chosen device's databases fill the #db list before one is selected.
        page.WaitForElement($"#db option[value='{name}']");
        page.Find("#db").Change(name);
        Press(page, "Import Data");
        // The preview table shows the person's id before Continue Import; after it, the person is
        // looked up through the API.
        page.WaitForAssertion(() => Assert.Contains("D" + serial, page.Find("tbody").TextContent), TimeSpan.FromSeconds(10));
        Press(page, "Continue Import");
        page.WaitForAssertion(() => Assert.Contains(Client(app).Person_GetSummaryAsync().Result, p => p.EmployeeId == "D" + serial), TimeSpan.FromSeconds(10));
    }
}
