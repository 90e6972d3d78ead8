/*
 * Code-behind for a page that shows one person's details and fit tests. OnParametersSet fills the
 * shared fields: person, fitTests, location and, on web only, orgReminderSettings. It gets them
 * from the API client and the app state. Click handlers and display helpers read those fields and
 * open Blazored modals for the fit-test card, editing, reports and reminders. API failures are
 * logged at Debug level and leave the affected fields as they were.
 */
using Api.Client;
using Api.Client.Factories;
using Blazored.Modal;
using Blazored.Modal.Services;
using BlazorSharedUI.Components;
using BlazorSharedUI.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Serilog;

namespace BlazorSharedUI.Pages;

public partial class PersonDetails : ComponentBase
{
    /// <summary>
    /// Cascaded modal service; every handler that opens a dialog goes through it.
    /// </summary>
    [CascadingParameter] public IModalService Modal { get; set; }
    [Parameter] public int? PersonId { get; set; }
    [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
    [Inject] private BaseClientFactory ClientFactory { get; set; }
    [Inject] private IAppState AppState { get; set; }
    [Inject] private IJSRuntime JSRuntime { get; set; }
    [Inject] private IStringLocalizer<PersonDetails> Loc { get; set; }
    [Inject] private NavigationManager Nav { get; set; }

    /// <summary>
    /// Expression-bodied, so each access calls the factory's GetClient again.
    /// </summary>
    protected IClient ApiClient => ClientFactory.GetClient();

    /// <summary>
    /// Set only when AppState.IsWeb. Otherwise it stays null, and ShouldShowPersonRemindersButton
    /// then hides the reminders button.
    /// </summary>
    protected ReminderSettingsModel orgReminderSettings;
    protected ManagePersonModel? person { get; set; }
    protected List<FitTestReportModel> fitTests { get; set; } = new();
    /// <summary>
    /// Taken from the org info when present; GetRegion turns null into an empty string for display.
    /// </summary>
    protected string? location { get; set; }

    /// <summary>
    /// Runs on every parameter change. As async void, the caller never awaits it, so the first
    /// render happens before the data arrives; the StateHasChanged at the end redraws once loading
    /// finishes. A failed org info load is logged and the rest of the method still runs.
    /// </summary>
    protected override async void OnParametersSet()
    {
        if (PersonId.HasValue)
        {
            try
            {
                await AppState.GetUserInfoIfNull();
                person = await ApiClient.Person_GetAsync(PersonId.Value);
                var fitTests = await ApiClient.FitTest_ListForUserAsync(PersonId.Value);
                // The local variable shadows the field, so the field has to be assigned through
                // this.
                this.fitTests = fitTests.ToList();
            }
            catch (Exception e)
            {
                logger.Debug(e.Message);
                // Returning here skips the org info, the reminder settings and StateHasChanged, so
                // the page keeps its earlier render.
                return;
            }
        }

        try
        {
            var orgInfo = await ApiClient.Organization_GetCurrentOrgInfoAsync();
            if (orgInfo != null)
                if (orgInfo.Location != null)
                    location = orgInfo.Location;
        }
        catch (Exception e)
        {
            logger.Debug(e.Message);
        }

        // A failed reminder settings load yields null rather than throwing.
        if (AppState.IsWeb)
            orgReminderSettings = await GetOrgReminderSettings();

        StateHasChanged();
    }

    protected void NewTestClicked()
    {
        Nav.NavigateTo("newfittest");
    }

    protected async void FitTestCardClicked()
    {
        if (person != null)
        {
            var modalOptions = new ModalOptions()
                { Position = ModalPosition.Middle, Class = "custom-modal-ft-card" };
            var modalParams = new ModalParameters
            {
                { "person", person }, { "UnfilteredFitTests", fitTests }
            };

            // Besides the person, the card gets the complete loaded fit-test list under the key
            // "UnfilteredFitTests".
            var modal = Modal.Show<FitTestCard>("", modalParams, modalOptions);
            await modal.Result;
        }
    }

    protected async Task EditDetailsClicked()
    {
        if (person != null)
        {
            var modalOptions = new ModalOptions { Position = ModalPosition.TopCenter };
            var modalParams = new ModalParameters { { "person", person } };

            var modal = Modal.Show<ManagePersonModal>("", modalParams, modalOptions);
            var result = await modal.Result;
            if (!result.Cancelled)
                Nav.NavigateTo(Nav.Uri, true);
        }

        // Runs whether or not a person was loaded or the edit was cancelled.
        StateHasChanged();
    }

    protected async Task FitTestDownloadClicked(int fitTestId)
    {
        var showOperatorSignature = await AppState.getOperatorSignatureSetting();
        var showEmployeeSignature = await AppState.getEmployeeSignatureSetting();
        // The settings are read operator first, but the call takes the employee flag before the
        // operator flag.
        var fitTestReport =
            await ApiClient.FitTest_GetReportWithOrgInfoAsync(fitTestId, showEmployeeSignature, showOperatorSignature);
        var modalParams = new ModalParameters();
        modalParams.Add("fitTestReport", fitTestReport);
        var modalOptions = new ModalOptions
            { HideCloseButton = true, Size = ModalSize.Large, Position = ModalPosition.TopCenter };
        var modal = Modal.Show<FitTestReportModal>("", modalParams, modalOptions);
        await modal.Result;
    }

    private async Task PersonRemindersClicked()
    {
        var options = new ModalOptions { Position = ModalPosition.Middle };
        // Fetched fresh instead of reusing the field, so the modal gets current server data; this
        // local shadows the field.
        ManagePersonModel person;
        try
        {
            person = await ApiClient.Person_GetAsync(PersonId.Value);
        }
        catch (Exception e)
        {
            logger.Debug(e.Message);
            // On failure no modal is shown.
            return;
        }

        var modal = Modal.Show<PersonRemindersModal>("",
            new ModalParameters { { "person", person }, { "orgReminders", orgReminderSettings } }, options);
        await modal.Result;
        StateHasChanged();
    }

    private bool ShouldShowPersonRemindersButton()
    {
        // Example: on web with loaded settings whose Enabled is false, this returns false.
        if (AppState.IsWeb == false) return false;
        if (orgReminderSettings is null) return false;
        return orgReminderSettings.Enabled;
    }

    private async Task<ReminderSettingsModel?> GetOrgReminderSettings()
    {
        // Stays null if the call throws.
        ReminderSettingsModel? result = null;
        try
        {
            result = await ApiClient.Reminders_GetReminderSettingsAsync();
        }
        catch (Exception e)
        {
            logger.Debug(e.Message);
        }

        return result;
    }

    protected string GetRegion()
    {
        if (location != null)
            return location;
        return "";
    }

    protected string GetNextDueDate()
    {
        if (person != null)
        {
            var date = person.NextDue;
            date = date.ToLocalTime();
            // The format gives the full month name, a two-digit day and a four-digit year.
            return date.ToString("MMMM dd, yyyy");
        }

        return "";
    }

    /// <summary>
    /// Static logger with PersonDetails as its context, shared by all instances.
    /// </summary>
    private static readonly ILogger logger = Log.ForContext<PersonDetails>();
}
