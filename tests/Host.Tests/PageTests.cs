/*
 * Renders the program's routes with bUnit on the services of a running web application factory.
 * Each test clicks, fills and uploads on real pages, then confirms the outcome through the API
 * client. Most steps run inside WaitForAssertion because the pages change after asynchronous
 * calls. OpenAt disposes the previous render before opening a new one, and the same local storage
 * is reused, so a reopen acts as a reload. Two tests depart from the shared program: one starts a
 * program of its own and the other uses a copy with a changed setting.
 */
using Api.Client;
using Api.Client.Factories;
using IElement = AngleSharp.Dom.IElement;
using BlazorForNative;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using static Host.Tests.ProgramUi;

namespace Host.Tests;

/// <summary>
/// The pages of the side menu used as a user uses them, through the program's own services and
/// database; a second open of the UI is a reload. Tables are shared with the other tests, so every
/// name is new.
/// </summary>
[Collection("program")]
public class PageTests : IDisposable
{
    readonly WebApplicationFactory<Program> app;
    /// <summary>
    /// One storage is passed to every OpenAt in a test, so a reload keeps what the pages stored
    /// locally.
    /// </summary>
    readonly MemoryLocalStorage storage = new();
    /// <summary>
    /// These are six hex characters of a new GUID, added to every created name. Lookups such as Row
    /// and Single then match only this run's rows in the shared tables.
    /// </summary>
    readonly string tag = Guid.NewGuid().ToString("N")[..6];
    /// <summary>
    /// Fixed image bytes that Upload sends as image.png with content type image/png.
    /// </summary>
    static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGNgYGD4DwABBAEAwS2OUAAAAABJRU5ErkJggg==");
    /// <summary>
    /// It stays null until the first OpenAt. Each OpenAt disposes it before replacing it, and
    /// Dispose releases the last one.
    /// </summary>
    BunitContext? ui;
    /// <summary>
    /// Both are set by OpenAt, and every helper below assumes it has run.
    /// </summary>
    IRenderedComponent<Routes> page = null!;
    NavigationManager nav = null!;

    public PageTests(ProgramStart program)
    {
        // The factory from program.Start belongs to this instance and is disposed in Dispose.
        app = program.Start();
        // With no operator the program sends every page to /settings/operator.
        if (Client.User_GetAllUsersAsync().Result.Count == 0)
            Client.User_CreateUserAsync("Ann", "Operator", "").Wait();
    }

    /// <summary>
    /// A client is taken from the factory on each use rather than kept.
    /// </summary>
    IClient Client => app.Services.GetRequiredService<BaseClientFactory>().GetClient();

    public void Dispose()
    {
        // The rendered UI goes first, since it was built on app's services.
        ui?.Dispose();
        app.Dispose();
    }

    /// <summary>
    /// Reruns the assertion on each render until it passes or ten seconds run out.
    /// </summary>
    void Wait(Action assertion) => page.WaitForAssertion(assertion, TimeSpan.FromSeconds(10));

    /// <summary>Opens (or reloads) the program and goes to the page as the side menu does.</summary>
    void OpenAt(string path)
    {
        // The old render is disposed first, so the new one starts the UI afresh, as a reload
        // would.
        ui?.Dispose();
        (ui, page, nav) = ProgramUi.OpenAt(app.Services, storage, path);
        // This waits until navigation has reached the path, so NoErrorPage checks the right page.
        Wait(() => Assert.EndsWith(path, nav.Uri));
        NoErrorPage();
    }

    /// <summary>
    /// The markup is the failure message, so a failing run shows the page.
    /// </summary>
    void NoErrorPage() => Assert.False(page.Markup.Contains("Something went wrong"), page.Markup);

    void Press(string text) => ProgramUi.Press(page, text);

    /// <summary>
    /// This returns the last row in document order whose text holds the given text.
    /// </summary>
    IElement Row(string text) => page.FindAll("tr").Last(r => r.TextContent.Contains(text));

    /// <summary>
    /// The button is picked by an icon class in its inner HTML, such as fa-pencil-alt or fa-trash.
    /// </summary>
    void PressIn(string rowText, string icon) => Wait(() => Row(rowText).QuerySelectorAll("button").First(b => b.InnerHtml.Contains(icon)).Click());

    void Fill(string css, string value) => Wait(() => page.Find(css).Change(value));

    /// <summary>
    /// The InputFile is matched by its id attribute, and Single fails if none or several match.
    /// </summary>
    void Upload(string inputId) => Wait(() => page.FindComponents<InputFile>().Single(f => (string?)f.Instance.AdditionalAttributes?["id"] == inputId)
        .UploadFiles(InputFileContent.CreateFromBinary(Png, "image.png", contentType: "image/png")));

    [Fact]
    public async Task PeopleAreAddedEditedOpenedDeletedAndExportedAndANamelessOneIsNotSaved()
    {
        // A user-editable text field gives the details page an answer box, input#text, which is
        // used below.
        await Client.CustomField_CreateAsync(new ManageFieldModel { ShortName = "Badge" + tag, Prompt = "", FieldType = FieldType.Text, UserEditable = true });
        OpenAt("/people");
        // The third person has no first name. Its Save shows the message checked below, and Cancel
        // closes that form, so it is never saved.
        foreach (var (first, last) in new[] { ("Carl", "A" + tag), ("Dana", "B" + tag), ("", "C" + tag) })
        {
            Press("Create Person");
            Fill("#firstName", first);
            Fill("#lastName", last);
            Press("Save");
        }
        Wait(() => Assert.Contains("Enter a first name.", page.Markup));
        Press("Cancel");
        PressIn("A" + tag, "fa-pencil-alt");
        Fill("#firstName", "Carlos");
        Press("Save");
        // The first delete is cancelled, and once the modal is gone the row must remain. The
        // second delete is confirmed.
        PressIn("B" + tag, "fa-trash");
        Press("Cancel");
        Wait(() => Assert.Empty(page.FindAll(".blazored-modal")));
        Assert.Contains("B" + tag, page.Markup);
        PressIn("B" + tag, "fa-trash");
        Press("Delete");
        Wait(() => Assert.DoesNotContain("B" + tag, page.Markup));
        // downloadCsv is set up to return true so the page's call completes. Its first argument
        // holds the exported rows.
        var csv = ui!.JSInterop.Setup<bool>("downloadCsv", _ => true);
        csv.SetResult(true);
        Press("Download CSV");
        Wait(() => Assert.Contains("Carlos A" + tag, (string)csv.Invocations.Single().Arguments[0]!));

        // The person's name is a button that opens the details page.
        Wait(() => page.FindAll("button").First(b => b.TextContent.Contains("Carlos A" + tag)).Click());
        Wait(() => Assert.Contains("/persondetails/", nav.Uri));
        // The answers are locked until Edit Details is pressed, as the rest of the card is.
        Wait(() => Assert.True(page.FindAll("input#text").Count > 0 && page.FindAll("input#text").All(box => box.HasAttribute("disabled"))));
        Press("Edit Details");
        Fill("#location", "Plant " + tag);
        Fill("input#text", "B-" + tag);
        Press("Save");
        Wait(() => Assert.Contains("Edit Details", page.Markup));
        // The path is kept so the reload below opens the same person.
        var details = new Uri(nav.Uri).AbsolutePath;

        OpenAt(details);
        // After the reload, both the location and the answer must come back from storage.
        Wait(() => Assert.Equal(("Plant " + tag, "B-" + tag), (page.Find("#location").GetAttribute("value"), page.Find("input#text").GetAttribute("value"))));
        var people = await Client.Person_GetSummaryAsync();
        Assert.Contains(people, p => p.Name == "Carlos A" + tag);
        // Neither the deleted person nor the nameless one is in the server's summary.
        Assert.DoesNotContain(people, p => p.Name.Contains("B" + tag) || p.Name.Contains("C" + tag));
    }

    [Fact]
    public async Task RespiratorIsAddedOnceWithASizeTurnedOnAndOffArchivedAndUnarchived()
    {
        OpenAt("/settings/respirators");
        Press("Respirator Sizes");
        Press("Add New Size");
        Fill("#name-input-modal", "S" + tag);
        Press("Submit");
        Wait(() => Assert.Contains("S" + tag, page.Markup));
        Press("Close");
        // The same respirator is submitted twice. The first Submit saves it, and the second is
        // refused as a duplicate.
        for (var i = 0; i < 2; i++)
        {
            Press("Add Respirator");
            // The second option of the manufacturer select is chosen by its value.
            Wait(() => page.Find("select#manufacturer").Change(page.FindAll("select#manufacturer option")[1].GetAttribute("value")));
            Fill("#model", "M" + tag);
            Fill("#style", "1");
            Fill("#pass", "100");
            Fill("#approval", "TC-" + tag);
            Press("Submit");
        }
        // The second is a duplicate: the form says so and the page stays.
        Wait(() => Assert.Contains("Error Submitting", page.Markup));
        NoErrorPage();
        Press("Cancel");
        // Single proves that only one respirator with this model was stored.
        Assert.Equal("TC-" + tag, (await Client.Respirator_ListAsync()).Single(r => r.Model == "M" + tag).ApprovalNIOSH);
        Assert.Contains("S" + tag, await Client.Respirator_GetRespiratorSizesAsync());
        // This asks the server each time, so the checkbox change is seen as stored.
        async Task<bool> Selected() => (await Client.Settings_GetOrganizationSettingsAsync()).SelectedRespirators.Any(r => r.Model == "M" + tag);
        Wait(() => Row("M" + tag).QuerySelector("input")!.Change(true));
        // .Result blocks, because the assertion passed to Wait is synchronous.
        Wait(() => Assert.True(Selected().Result));
        Wait(() => Row("M" + tag).QuerySelector("input")!.Change(false));
        Wait(() => Assert.False(Selected().Result));

        OpenAt("/settings/respirators");
        PressIn("M" + tag, "fa-trash");
        Press("Confirm");
        Wait(() => Assert.DoesNotContain("M" + tag, page.Find("#datatable").TextContent));
        // The archived respirator is restored from the archive list. The reload then shows it back
        // in the table.
        Press("Archived Respirators");
        PressIn("M" + tag, "fa-undo");
        Press("Done");
        OpenAt("/settings/respirators");
        Wait(() => Assert.Contains("M" + tag, page.Find("#datatable").TextContent));
    }

    [Fact]
    public void CustomProtocolIsCreatedWithTwoExercisesCopiedEditedAndArchivedAndLeavesTheFitTestList()
    {
        OpenAt("/settings/customprotocols");
        Press("Create Protocol");
        Fill("#firstname-input", "P" + tag);
        Fill("#lastname-input", "12");
        Press("Submit");
        PressIn("P" + tag, "fa-pencil-alt");
        // Animation choices 1 and 2 must be stored as the keys BendingOver and Talking, which is
        // checked through the API below.
        foreach (var (exercise, animation) in new[] { ("Bend", "1"), ("Talk", "2") })
        {
            Press("Add Exercise");
            Fill("#exerciseName", exercise + tag);
            Fill("#maskSample", "40");
            Fill("#style", animation);
            Press("Submit");
            Wait(() => Assert.Contains(exercise + tag, page.Markup));
        }
        var created = Client.Protocol_ListAsync().Result.Single(p => p.Name == "P" + tag);
        Assert.Equal(new[] { "BendingOver", "Talking" }, Client.Protocol_GetAsync(created.Id).Result.Exercises.Select(e => e.AnimationKey));
        // The same form renames the protocol from P to Q.
        Fill("#firstname-input", "Q" + tag);
        Press("Submit");
        Wait(() => page.FindAll("button").Single(b => b.TextContent == "Q" + tag).Click());
        Press("Make a Copy");
        Wait(() => Assert.Contains("Q" + tag + " - Copy", page.Markup));
        IElement Protocol() => page.FindAll("tr").Single(r => r.QuerySelector("button")?.TextContent == "Q" + tag);
        // Turning on Q's checkbox makes the new fit test page list Q.
        Wait(() => Protocol().QuerySelector("input")!.Change(true));

        OpenAt("/newfittest");
        Wait(() => Assert.Contains("Q" + tag, page.Markup));
        OpenAt("/settings/customprotocols");
        Wait(() => Protocol().QuerySelectorAll("button").First(b => b.InnerHtml.Contains("fa-trash")).Click());
        Press("Confirm");
        // Q's row goes when archived, while its copy stays.
        Wait(() => Assert.DoesNotContain(page.FindAll("tr"), r => r.QuerySelector("button")?.TextContent == "Q" + tag));
        Assert.Contains("Q" + tag + " - Copy", page.Markup);
        OpenAt("/newfittest");
        // Waiting for "Protocol" makes sure the page has loaded before Q's absence is checked.
        Wait(() => Assert.Contains("Protocol", page.Markup));
        Assert.DoesNotContain("Q" + tag, page.Markup);
    }

    [Fact]
    public void OrganizationIsRenamedGetsALogoASubOrganizationAndACustomFieldAndItsSignatureSettingsTurn()
    {
        OpenAt("/settings/organization");
        // Trim lets the match ignore whitespace around the button text.
        Wait(() => page.FindAll("button").First(b => b.TextContent.Trim() == "Change").Click());
        Fill("#name-input", "Org " + tag);
        Press("Save");
        Upload("logo-input");
        Press("Create");
        Fill("#inputName", "Sub " + tag);
        Press("Create");
        Wait(() => Assert.Contains("Sub " + tag, page.Markup));
        Press("Create Attribute");
        // Input raises the input event here, where Fill would raise change.
        Wait(() => page.Find("#field-name-modal").Input("Field " + tag));
        Press("Save");
        Wait(() => Assert.Contains("Field " + tag, page.Markup));
        // Reads the checked state of the two checkboxes with class font-size-16.
        bool[] Signatures() => page.FindAll("input[type=checkbox].font-size-16").Select(b => b.HasAttribute("checked")).ToArray();
        var initial = Signatures();
        var turned = new List<bool[]>();
        // Each round sets both boxes to true and reloads. The first round's states are the inverse
        // of the initial ones, and the second round's match the initial ones. So each Change works
        // as a toggle, whatever value it is given.
        for (var i = 0; i < 2; i++)
        {
            for (var box = 0; box < 2; box++)
                Wait(() => page.FindAll("input[type=checkbox].font-size-16")[box].Change(true));
            OpenAt("/settings/organization");
            Wait(() => Assert.Equal("Org " + tag, page.Find("#name-input").GetAttribute("value")));
            turned.Add(Signatures());
        }

        // After two reloads the logo is still shown, as a data URL.
        Assert.StartsWith("data:image/png", page.Find("#logo-preview img").GetAttribute("src"));
        Assert.Contains("Sub " + tag, page.Markup);
        Assert.Contains("Field " + tag, page.Markup);
        Assert.Equal(initial.Select(b => !b), turned[0]);
        Assert.Equal(initial, turned[1]);
    }

    [Fact]
    public async Task SecondOperatorIsCreatedChosenAndGetsASignature()
    {
        OpenAt("/settings/operator");
        // Two operators are created. After each Save the new one's first name is shown as current.
        foreach (var first in new[] { "First", "Second" })
        {
            Press("Change Operator");
            Wait(() => page.Find("#downloadPdf").Click());
            Fill("#firstName", first);
            Fill("#lastName", tag);
            Press("Save");
            Wait(() => Assert.Equal(first, page.Find("#firstname-input").GetAttribute("value")));
        }
        // The operators added here are found by the search as well as the ones loaded with the page.
        page.Find("input.multiselect-filter").Input(tag);
        // This counts buttons whose value ends in a space and the tag, such as "First ab12cd".
        Wait(() => Assert.Equal(2, page.FindAll($"input[type=button][value$=' {tag}']").Count));
        Press("First " + tag);
        Upload("signature-input");
        Wait(() => page.Find("#signature-preview"));

        OpenAt("/settings/operator");
        Wait(() => Assert.Equal(("First", tag), (page.Find("#firstname-input").GetAttribute("value"), page.Find("#lastname-input").GetAttribute("value"))));
        Assert.NotNull(page.Find("#signature-preview"));
        var operators = await Client.User_GetAllUsersAsync();
        // Only First was given a signature, so only First has a SignatureId.
        Assert.Equal((true, false), (operators.Single(u => u.FirstName == "First" && u.LastName == tag).SignatureId.HasValue,
            operators.Single(u => u.FirstName == "Second" && u.LastName == tag).SignatureId.HasValue));
    }

    /// <summary>A passed fit test saved now for a new person "Eve T{tag}" with a new respirator "R{tag}" on a new device "D{tag}"; gives the device.</summary>
    async Task<ManageDeviceModel> SavePassedTest(IClient client, int operatorId)
    {
        // The device's serial number carries the tag so the validation history row can be found.
        var device = await client.RenneRix_CreateAsync(new ManageDeviceModel { SerialNumber = "D" + tag, Model = RenneRixModel.Limerick, ReportedFirmwareVersion = "Version 2.0.1" });
        var person = await client.Person_CreateAsync(new ManagePersonModel { FirstName = "Eve", LastName = "T" + tag, Company = "Acme", Location = "" });
        // The first protocol that has exercises supplies the per-exercise results.
        var protocol = (await client.Protocol_ListAsync()).First(p => p.Exercises.Count > 0);
        // The manufacturer is looked up by name.
        var maker = (await client.Respirator_ListManufacturersAsync()).First(m => m.Name == "3M").Id;
        // The respirator is created under the current organization's tenant.
        await client.Respirator_CreateAsync(new RespiratorModel { _tenantId = (await client.Organization_GetCurrentOrgInfoAsync()).TenantId, ManufacturerId = maker,
            Model = "R" + tag, Style = "Half", Description = "", FitFactorPassLevel = 100 });
        // Every exercise passes at 120, and the test takes the new respirator by its tagged model.
        await client.FitTest_CreateAsync(new CreateFitTest { PersonId = person.Id, OperatorId = operatorId, DeviceId = device.Id,
            ProtocolId = protocol.Id, RespiratorId = (await client.Respirator_ListAsync()).Single(r => r.Model == "R" + tag).Id, ExamDate = DateTimeOffset.Now, AverageAmbient = 4000,
            OverallFitFactor = 120, MaskSize = "Medium", Notes = "", Exercises = protocol.Exercises.Select(e => new FitTestExerciseModel { ProtocolExerciseId = e.Id, FitFactor = 120, Pass = true }).ToList() });
        return device;
    }

    [Fact]
    public async Task DashboardAndValidationHistoryShowSavedTestsAndChecksAndAReportOpensAsAPdf()
    {
        // The test uses the first existing operator.
        var device = await SavePassedTest(Client, (await Client.User_GetAllUsersAsync()).First().Id);
        // This check is stored as failed, so its row must show FAIL.
        await Client.ValidationCheck_CreateAsync(new ValidationCheckModel { CheckDate = DateTimeOffset.Now, DeviceId = device.Id, ParticleCount = 50, Ambient = 5000, MaximumFitFactor = 300, Pass = false });

        OpenAt("/dashboard");
        Wait(() => Row("T" + tag).QuerySelector("button")!.Click());
        Press("View Report");
        Wait(() => Assert.Contains("The report will be avaliable to view momentarily", page.Markup));
        // The report is written to the temp folder under a name holding the person's last name.
        // Single fails unless exactly one file matches, and the file must begin with %PDF.
        var pdf = Directory.GetFiles(Path.GetTempPath(), $"*_FitTestReport_T{tag}_*.pdf").Single();
        Assert.Equal("%PDF", File.ReadAllText(pdf)[..4]);
        Press("Done");
        Wait(() => Assert.DoesNotContain("The report will be avaliable", page.Markup));
        NoErrorPage();

        OpenAt("/validationHistory");
        // The JS call is set up before Download CSV is pressed.
        var csv = ui!.JSInterop.Setup<bool>("downloadCsv", _ => true);
        csv.SetResult(true);
        Wait(() => Assert.Contains("FAIL", Row("D" + tag).TextContent));
        Press("Download CSV");
        Wait(() => Assert.Contains("D" + tag, (string)csv.Invocations.Single().Arguments[0]!));
    }

    [Fact]
    public async Task DashboardFiltersByResultAndItsEndDateTakesInTheWholeDay()
    {
        // A home of its own, so that the one fit test on the dashboard is this passed one.
        using var fresh = new ProgramStart();
        // Both the separate program and its session are disposed at the end of the test.
        using var session = fresh.Start();
        var client = session.Services.GetRequiredService<BaseClientFactory>().GetClient();
        await SavePassedTest(client, await client.User_CreateUserAsync("Ann", "Operator", ""));

        var (view, dashboard, _) = ProgramUi.OpenAt(session.Services, new MemoryLocalStorage(), "/dashboard");
        using var _ = view;
        // This joins the text of every table body, so a test listed anywhere in the table is
        // found.
        string Listed() => string.Concat(dashboard.FindAll("#datatable tbody").Select(t => t.TextContent));
        dashboard.WaitForAssertion(() => Assert.Contains("T" + tag, Listed()), TimeSpan.FromSeconds(10));
        // The end date is today, and a test saved moments ago must still be listed. So the filter
        // takes in the whole end day.
        dashboard.Find("#enddate").Change(DateTime.Today.ToString("yyyy-MM-dd"));
        Assert.Contains("T" + tag, Listed());
        // The end date is cleared first, so only the status filter with value 2 removes the passed
        // test.
        dashboard.Find("#enddate").Change("");
        dashboard.Find("#inputStatus").Change("2");
        Assert.DoesNotContain("T" + tag, Listed());
    }

    [Fact]
    public async Task EveryPageOfTheMenuOpens()
    {
        var person = await Client.Person_CreateAsync(new ManagePersonModel { FirstName = "Fay", LastName = "M" + tag, Company = "Acme", Location = "" });
        OpenAt("/dashboard");
        foreach (var path in new[] { "/people", $"/persondetails/{person.Id}", "/settings/operator", "/settings/organization", "/settings/respirators",
            "/settings/customprotocols", "/validationHistory", "/settings/local", "/importdata" })
        {
            // Navigation happens inside the same render, with no reload.
            nav.NavigateTo(path);
            Wait(() => Assert.EndsWith(path, nav.Uri));
            NoErrorPage();
        }
        // The last page visited is /importdata, whose Clean Copy shows the export notice.
        Press("Clean Copy");
        Wait(() => Assert.Contains("will be exported", page.Markup));
    }

    [Fact]
    public void SignInTakesTheAccountTheSettingsName()
    {
        // This is a copy of app with Login:User set to the tagged name. It is disposed at the end
        // of the test, while app stays open.
        using var renamed = app.WithWebHostBuilder(b => b.UseSetting("Login:User", "ann" + tag));
        (ui, page, nav) = ProgramUi.OpenAt(renamed.Services, storage, "/login");
        void SignIn(string user)
        {
            Fill("input[type=text]", user);
            Fill("input[type=password]", "<password>");
            Press("Sign in");
        }
        // Any name other than the setting's is refused, and the page stays on /login.
        SignIn("melnelix");
        Assert.EndsWith("/login", nav.Uri);
        SignIn("ann" + tag);
        Wait(() => Assert.EndsWith("/dashboard", nav.Uri));
        // ui is disposed here, before renamed, and cleared so the class's Dispose does not release
        // it again.
        ui.Dispose();
        ui = null;
    }
}
