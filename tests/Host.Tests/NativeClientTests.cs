/*
 * Integration tests that drive the started program through the same API client its pages receive,
 * calling it the way the pages do. Each test gets a fresh application from the shared program
 * fixture, tags every name with a random suffix, and works against the one database shared with
 * the other tests. The flows covered are device registration, people with custom field answers,
 * respirators, custom protocols, fit tests with their PDF report, and validation checks.
 */
using Api.Client;
using Api.Client.Factories;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace Host.Tests;

/// <summary>
/// The pages' calls through the client the program hands them (NativeAPIClientFactory), on the
/// started program's database. Tables are shared with the other tests, so every name is new.
/// </summary>
[Collection("program")]
public class NativeClientTests(ProgramStart program) : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance of this class for every test, so each test starts its own
    /// application on the shared home folder, and Dispose stops it.
    /// </summary>
    readonly WebApplicationFactory<Program> app = program.Start();
    /// <summary>
    /// The first 8 hex characters of a new GUID, for example "3f9a0c1e". Appended to serials and
    /// names, they keep rows from earlier tests or earlier runs in the shared tables from matching.
    /// </summary>
    readonly string tag = Guid.NewGuid().ToString("N")[..8];

    /// <summary>
    /// The client is looked up from the running application's services and the factory is asked for
    /// it again on every access.
    /// </summary>
    IClient Client => app.Services.GetRequiredService<BaseClientFactory>().GetClient();

    public void Dispose() => app.Dispose();

    /// <summary>A device registered as AppState.PopulateDeviceId does: looked up by serial, created when not found.</summary>
    async Task<ManageDeviceModel> Register(string serial)
    {
        // Not found shows up in two ways here: as a null result, or as a SwaggerException with
        // status 204 or 404. Both end in creating the device.
        ManageDeviceModel? saved;
        try
        {
            saved = await Client.RenneRix_GetBySerialAsync(serial);
        }
        catch (SwaggerException ex) when (ex.StatusCode is 204 or 404)
        {
            saved = null;
        }
        // The ?? creates the device only when the lookup gave nothing, so a second call with the
        // same serial returns the saved device.
        return saved ?? await Client.RenneRix_CreateAsync(new ManageDeviceModel { SerialNumber = serial, Model = RenneRixModel.Limerick, ReportedFirmwareVersion = "Version 2.0.1" });
    }

    [Fact]
    public async Task DeviceIsRegisteredOnceBySerial()
    {
        var serial = "FT" + tag;
        // For an unused serial the lookup must return null rather than throw, or the test fails
        // here.
        Assert.Null(await Client.RenneRix_GetBySerialAsync(serial));
        var created = await Register(serial);
        var again = await Register(serial);

        Assert.True(created.Id > 0);
        Assert.Equal((created.Id, serial, RenneRixModel.Limerick), (again.Id, again.SerialNumber, again.Model));
        // Single fails if the second Register created a duplicate device for the serial.
        Assert.Single(await Client.RenneRix_ListAsync(), d => d.SerialNumber == serial);
    }

    [Fact]
    public async Task PeopleAreCreatedUpdatedAndListedWithTheirCustomFieldAnswers()
    {
        await Client.CustomField_CreateAsync(new ManageFieldModel { ShortName = "Badge " + tag, Prompt = "", FieldType = FieldType.Text });
        // The field is read back from the list by its tagged short name, which matches only the
        // field this test created.
        var field = (await Client.CustomField_GetAsync()).Single(f => f.ShortName == "Badge " + tag);

        var person = await Client.Person_CreateAsync(new ManagePersonModel { FirstName = "Ann", LastName = tag, Company = "Acme", IdNumber = "E1", Location = "" });
        // The update sends the whole model with the person's Id. It changes the first name and
        // location and keeps the other values.
        await Client.Person_UpdateAsync(new ManagePersonModel { Id = person.Id, FirstName = "Anna", LastName = tag, Company = "Acme", IdNumber = "E1", Location = "Plant 2" });
        await Client.CustomField_CreateAnswerAsync(new ManageFieldAnswerModel { ManageFieldID = field.Id, ManageField = field, PersonId = person.Id, Value = "B-7" });
        // The answer is read back as stored, changed, and sent back whole. The next assertion
        // shows that the update replaces the value (B-7 to B-8) and adds no second answer.
        var answer = (await Client.CustomField_GetPersonAnswerAsync(person.Id)).Single(a => a.ManageFieldID == field.Id);
        answer.Value = "B-8";
        await Client.CustomField_UpdateAnswerAsync(answer);

        var saved = await Client.Person_GetAsync(person.Id);
        Assert.Equal(("Anna", "Plant 2"), (saved.FirstName, saved.Location));
        Assert.Equal("B-8", (await Client.CustomField_GetPersonAnswerAsync(person.Id)).Single(a => a.ManageFieldID == field.Id).Value);
        Assert.Contains(await Client.Person_GetSummaryAsync(), p => p.Id == person.Id);

        // Once the delete reports true, the person must be gone from the summary list.
        Assert.True(await Client.Person_DeleteAsync(person.Id));
        Assert.DoesNotContain(await Client.Person_GetSummaryAsync(), p => p.Id == person.Id);
    }

    [Fact]
    public async Task RespiratorIsCreatedUnderANewManufacturerSelectedAndArchived()
    {
        // The Respirators page loads the organization settings first.
        await Client.Settings_GetOrganizationSettingsAsync();
        // The current organization's TenantId is put into the manufacturer and the respirator.
        var org = await Client.Organization_GetCurrentOrgInfoAsync();
        var manufacturerId = await Client.Respirator_CreateManufacturerAsync(new RespiratorManufacturerModel { Name = "Maker " + tag, _tenantId = org.TenantId });
        Assert.Contains(await Client.Respirator_ListManufacturersAsync(), m => m.Id == manufacturerId);
        var id = await Client.Respirator_CreateAsync(new RespiratorModel { _tenantId = org.TenantId, ManufacturerId = manufacturerId, Model = "M" + tag,
            Style = "Half Mask", Description = $"MAKER {tag} M{tag} HALF MASK", FitFactorPassLevel = 100, ApprovalNIOSH = "TC-84A" });

        Assert.Equal("M" + tag, (await Client.Respirator_GetAsync(id)).Model);
        var settings = await Client.Settings_GetOrganizationSettingsAsync();
        // The new respirator has to appear exactly once among the selectable ones (Single throws
        // otherwise). It is added to the selected list after the ones already selected.
        settings.SelectedRespirators = [.. settings.SelectedRespirators, settings.SelectableRespirators.Single(r => r.Id == id)];
        await Client.Settings_UpdateOrganizationSettingsAsync(settings);
        Assert.Contains((await Client.Settings_GetOrganizationSettingsAsync()).SelectedRespirators, r => r.Id == id);

        await Client.Respirator_ArchiveRespiratorAsync(id);
        Assert.Contains(await Client.Respirator_ArchivedListAsync(), r => r.Id == id);
        // After archiving, the respirator no longer appears among the selectable respirators.
        Assert.DoesNotContain((await Client.Settings_GetOrganizationSettingsAsync()).SelectableRespirators, r => r.Id == id);
    }

    [Fact]
    public async Task CustomProtocolIsCreatedWithAnExerciseAndRenamed()
    {
        var id = await Client.Protocol_CreateAsync(new ProtocolModel { Name = "Protocol " + tag, Algorithm = ProtocolAlgorithm.Type1,
            TestingPeriod = 12, AmbientPurge = 4, AmbientSample = 5, MaskPurge = 11, Custom = true });
        var exerciseId = await Client.Protocol_CreateExerciseAsync(new ProtocolExerciseModel { Name = "Bend over", MaskSample = 40, ProtocolId = id });

        var protocol = await Client.Protocol_GetAsync(id);
        // The protocol read back has exactly one exercise, the one created above.
        Assert.Equal(exerciseId, protocol.Exercises.Single().Id);
        protocol.Name = "Renamed " + tag;
        await Client.Protocol_UpdateAsync(protocol);
        Assert.Contains(await Client.Protocol_ListByOrgIdAsync(), p => p.Id == id && p.Name == "Renamed " + tag);

        // After the soft delete, the exercise is left out when the protocol is read back.
        Assert.True(await Client.Protocol_SoftDeleteExerciseAsync(protocol.Exercises.Single()));
        Assert.Empty((await Client.Protocol_GetAsync(id)).Exercises);
    }

    [Fact]
    public async Task FitTestIsSavedAndReportedWithItsOperatorAsAPdf()
    {
        var device = await Register("FT" + tag);
        var person = await Client.Person_CreateAsync(new ManagePersonModel { FirstName = "Ben", LastName = tag, Company = "Acme", Location = "" });
        // The report's operator name is expected as first and last name joined by a space: "Olive
        // Op" plus the tag.
        var operatorId = await Client.User_CreateUserAsync("Olive", "Op" + tag, "");
        // The choices NewFitTest offers: the protocols and respirators selected in the organization settings.
        var settings = await Client.Settings_GetOrganizationSettingsAsync();
        // First throws if the started program has no listed protocol (and, on the next line, no
        // listed respirator) selected in its settings. The test depends on the defaults the
        // program created.
        var protocol = (await Client.Protocol_ListAsync()).First(p => settings.SelectedProtocols.Any(s => s.Id == p.Id));
        var respirator = (await Client.Respirator_ListAsync()).First(r => settings.SelectedRespirators.Any(s => s.Id == r.Id));

        // One exercise result is built for each exercise of the chosen protocol, with the
        // exercise's MaskSample as its duration.
        var saved = await Client.FitTest_CreateAsync(new CreateFitTest
        {
            PersonId = person.Id, OperatorId = operatorId, DeviceId = device.Id, ProtocolId = protocol.Id, RespiratorId = respirator.Id,
            ExamDate = DateTimeOffset.Now, AverageAmbient = 5000, OverallFitFactor = 150, MaskSize = "M", Notes = "",
            Exercises = protocol.Exercises.Select(e => new FitTestExerciseModel { ProtocolExerciseId = e.Id, DurationSeconds = e.MaskSample, FitFactor = 150, Pass = true }).ToList()
        });
        var report = await Client.FitTest_GetReportWithOrgInfoAsync(saved.Id, false, false);

        // 150d is written as a double so the tuple types match OverallFitFactor.
        Assert.Equal((person.Id, "Olive Op" + tag, "FT" + tag, protocol.Name, 150d), (report.PersonId, report.OperatorName, report.DeviceSerialNumber, report.ProtocolName, report.OverallFitFactor));
        Assert.Equal(protocol.Exercises.Count, report.Exercises.Count);
        Assert.Contains(await Client.FitTest_ListForUserAsync(person.Id), t => t.Id == saved.Id);
        using var pdf = new MemoryStream();
        await (await Client.Pdf_FitTestReportAsync(report)).Stream.CopyToAsync(pdf);
        // Every PDF file begins with the bytes "%PDF", so the first four bytes show a PDF was
        // produced.
        Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(pdf.ToArray(), 0, 4));
    }

    [Fact]
    public async Task ValidationCheckIsListedAndAPassValidatesItsDevice()
    {
        var device = await Register("VC" + tag);
        // The device was just registered and has no check yet, so it must not count as validated.
        Assert.False(await Client.ValidationCheck_DeviceIsValidatedAsync(device.SerialNumber));

        await Client.ValidationCheck_CreateAsync(new ValidationCheckModel { CheckDate = DateTimeOffset.Now, DeviceId = device.Id, ParticleCount = 5000,
            Sample = 5000, Ambient = 5000, MaximumFitFactor = 100000, ZeroCheck = 0, Pass = true });

        Assert.Contains(await Client.ValidationCheck_ListByTenantAsync(), c => c.DeviceId == device.Id && c.Pass);
        // A single passing check is enough for the device's serial to count as validated.
        Assert.True(await Client.ValidationCheck_DeviceIsValidatedAsync(device.SerialNumber));
    }
}
