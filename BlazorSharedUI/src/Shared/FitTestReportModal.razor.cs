/*
 * Shows one fit test report as a read-only modal whose markup is built by hand in BuildRenderTree
 * instead of Razor markup. The header row holds an integration sync indicator, the report action
 * buttons and a close button. A checkbox below it sets IncludeFitTestCard, which GetReportFile
 * reads to choose between a single-report PDF and a combined PDF. Three card sections show test,
 * respirator and exercise data, and a style block is appended last. Save and View both build their
 * PDF through GetReportFile, which first copies the signature settings from AppState onto the
 * model, and then act on AppState.EnvironmentType: in the browser the work goes through
 * JavaScript, and in the native host a file is written to disk and opened with the shell.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Blazored.Modal;
using Blazored.Modal.Services;
using BlazorSharedUI.Components;
using Api.Client.Factories;
using Api.Client;

namespace BlazorSharedUI.Shared;

[Authorize]
public class FitTestReportModal : ComponentBase
{
    [Inject] private IAppState AppState { get; set; }
    [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
    [Inject] private IJSRuntime JSRuntime { get; set; }
    [Inject] private BaseClientFactory ClientFactory { get; set; }
    [Inject] private IStringLocalizer<FitTestReportModal> Loc { get; set; }


    /// <summary>
    /// Resolved through the factory on each access rather than kept in a field, so every call site
    /// goes through ClientFactory.GetClient.
    /// </summary>
    protected IClient ApiClient => ClientFactory.GetClient();

    [CascadingParameter] BlazoredModalInstance BlazoredModal { get; set; }

    [CascadingParameter] public IModalService Modal { get; set; }
    /// <summary>
    /// The model is changed in place: OnInitialized may fill PersonIdNumber, GetReportFile and
    /// ViewReportClicked set the two signature flags, and SyncFitTest sets ExternalId.
    /// </summary>
    [Parameter] public FitTestReportModel fitTestReport { get; set; }

    /// <summary>
    /// Copies of the signature settings from the most recent GetReportFile or ViewReportClicked
    /// call; the same values are also written onto fitTestReport.
    /// </summary>
    public bool showEmployeeSignature { get; set; }
    public bool showOperatorSignature { get; set; }

    [Parameter] public IntegrationType? Integration { get; set; }
    /// <summary>
    /// The sync indicator is shown only when an integration was passed in; a null Integration hides
    /// it completely.
    /// </summary>
    public bool IsConnected => Integration != null;
    /// <summary>
    /// A non-null ExternalId counts as uploaded, so SyncFitTest storing the returned id changes the
    /// indicator on the next render.
    /// </summary>
    public bool IsSynced => fitTestReport.ExternalId != null;
    public bool CanBeSynced => fitTestReport.CanBeSynced;
    /// <summary>
    /// True only while SyncFitTest is waiting on the API; it drives the disabled attribute of the
    /// sync button.
    /// </summary>
    bool SyncInProgress { get; set; }

    /// <summary>
    /// Bound to the header checkbox and read only by GetReportFile, so it affects Save in every
    /// environment but View only in the native host.
    /// </summary>
    bool IncludeFitTestCard { get; set; }

    /// <summary>
    /// Inline style shared by the Email, Save and View buttons drawn by RenderActionButton.
    /// </summary>
    private const string ActionButtonStyle = "white-space: nowrap; text-align: center; margin: 15px; width:100px";

    /// <summary>
    /// Raw CSS appended after the modal content. The overall-pass-* and overall-fail-* classes are
    /// the ones RenderExerciseDetails picks by name, so renaming a class here requires the same
    /// change there.
    /// </summary>
    private const string ReportStyles = @"<style>

    .overall-ff-text
    {
    display: block;
    padding-top: 8px;
    }

    .overall-pass-text
    {
    font-weight: 700;
    font-size: 14px;
    /* identical to box height, or 171% */
    display: inline-block;
    line-height: 24px;
    height: 24px;
    vertical-align: middle;
    letter-spacing: 0.1px;
    /* Green/Dark */
    color: #018737;
    }
    .overall-fail-text
    {
    font-weight: 700;
    font-size: 14px;
    line-height: 24px;
    height: 24px;
    /* identical to box height, or 171% */
    letter-spacing: 0.1px;
    /* Red/Dark */

    color: #CF4640;
    }

    .overall-pass-box
    {
    display: block;
    margin-top: 8px;
    margin-left: 16px;
    height: 32px;
    width: 50.48px;
    /* Red / Lightest */
    text-align: center;
    background: #ECFBF6;
    border-radius: 8px;

    }

    .overall-fail-box 
    {
    display: block;
    margin-top: 8px;
    margin-left: 16px;
    width: 50.48px;
    height: 32px;
    /* Red / Lightest */
    text-align: center;
    /* Red / Lightest */
    text-align: center;
    background: #FFF3F2;
    border-radius: 8px;
    }

    input[readonly], textarea {
    background-color: #FDFDFD !important;
    border: 1px solid #DBDDE0;
    }

    .text-card-header
    {
    display: block;
    padding-top: 8px;
    font-weight: 600;
    font-size: 20px;
    color: #1E2430;
    padding-bottom: 8px;
    margin-left: 4px;
    }

    .text-label
    {
    font-weight: 500;
    font-size: 14px;
    line-height: 20px;
    /* or 143% */
    font-family: Exo-Regular;
    letter-spacing: 0.1px;
    /* Darker Gray */

    color: #494D51;
    }

    .exercise-tb-data-row
    {
    background: #FFFFFF;
    }

    .exercise-pass
    {
    width: 122px;
    height: 28px;
    line-height: 24px;
    }

    .exercise-fail {
    width: 122px;
    height: 28px;
    line-height: 24px;
    }


</style>";

    async Task Cancel()
    {
        await BlazoredModal.CancelAsync();
    }

    async Task Confirm()
    {
        // Wired to the header close button, so closing the modal returns an Ok result to whoever
        // opened it.
        await BlazoredModal.CloseAsync(ModalResult.Ok());
    }

    private static readonly Serilog.ILogger logger = Serilog.Log.ForContext<FitTestReportModal>();

    /// <summary>
    /// A fixed en-US TextInfo with user overrides off, so title-casing exercise names does not
    /// depend on the user's regional settings.
    /// </summary>
    TextInfo textInfo = new System.Globalization.CultureInfo("en-US", false).TextInfo;
    protected override async void OnInitialized()
    {
        // Looks up the employee ID only when the report arrived without one. A null person leaves
        // it null, and a failed lookup is logged, leaving the field empty.
        if (fitTestReport != null && string.IsNullOrEmpty(fitTestReport.PersonIdNumber))
        {
            try
            {
                var person = await ApiClient.Person_GetAsync(fitTestReport.PersonId);
                fitTestReport.PersonIdNumber = person?.IdNumber;
                // The ID arrives after the first render has happened, so a re-render is requested
                // to show it.
                StateHasChanged();
            }
            catch (Exception e)
            {
                logger.Error(e, e.ToString());
            }
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container-fluid");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "row flex no-wrap justify-content-between");
        builder.OpenElement(4, "h2");
        builder.AddAttribute(5, "class", "text-header");
        builder.AddContent(6, Loc["Fit Test Report"]);
        builder.CloseElement();
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "row");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "col-11 d-flex justify-content-end");
        // Emits nothing when not connected; otherwise the indicator is placed in its own region
        // under sequence 11.
        RenderSyncStatus(builder, 11);
        // Emailing is offered only in the WebAssembly build.
        if (AppState.EnvironmentType == EnvironmentType.BlazorWASM)
        {
            RenderActionButton(builder, 12, "Email Report", "fas fa-solid fa-envelope", Loc["EmailReport"], EmailFitTestClicked);
        }
        RenderActionButton(builder, 13, "Print Report", "fas fa-save", Loc["SaveReport"], SaveReportClicked);
        builder.AddMarkupContent(14, "\r\n");
        RenderActionButton(builder, 15, "Print Report", "fas fa-eye", Loc["ViewReport"], ViewReportClicked);
        builder.AddMarkupContent(16, "\r\n");
        builder.OpenElement(17, "button");
        builder.AddAttribute(18, "type", "button");
        builder.AddAttribute(19, "class", "close");
        builder.AddAttribute(20, "aria-label", "Close");
        // Clicking close closes with an Ok result through Confirm, not a cancel.
        builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
        builder.AddMarkupContent(22, "<i class=\"icofont-close-line\"></i>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "col d-flex justify-content-end");
        builder.OpenElement(25, "label");
        builder.AddAttribute(26, "for", "combined-checkbox");
        builder.AddAttribute(27, "class", "ml-auto");
        builder.AddAttribute(28, "style", "white-space: nowrap; text-align: center; margin: 5px");
        builder.AddContent(29, Loc["IncludeFitTestCardInReports"]);
        builder.CloseElement();
        builder.AddMarkupContent(30, "\r\n");
        builder.OpenElement(31, "input");
        builder.AddAttribute(32, "type", "checkbox");
        builder.AddAttribute(33, "id", "combined-checkbox");
        builder.AddAttribute(34, "style", "margin-right: 20px");
        // This line and the two after it are the hand-written form of a checkbox bind.
        // SetUpdatesAttributeName tells the renderer that onchange updates "checked", so the DOM
        // state and IncludeFitTestCard stay in step.
        builder.AddAttribute(35, "checked", BindConverter.FormatValue(IncludeFitTestCard));
        builder.AddAttribute(36, "onchange", EventCallback.Factory.CreateBinder(this, (bool value) => IncludeFitTestCard = value, IncludeFitTestCard));
        builder.SetUpdatesAttributeName("checked");
        builder.CloseElement();
        builder.CloseElement();

        // Each section helper opens a region under its own sequence, so the numbers inside the
        // helpers start again at 0 without clashing with this method's numbers.
        RenderTestDetails(builder, 37);
        RenderRespiratorDetails(builder, 38);
        RenderExerciseDetails(builder, 39);

        builder.CloseElement();
        // Added after the outer container closes, so the styles are a sibling of the modal content
        // rather than inside it.
        builder.AddMarkupContent(40, ReportStyles);
    }

    private void RenderSyncStatus(RenderTreeBuilder builder, int sequence)
    {
        if (!IsConnected)
        {
            return;
        }

        // Each branch uses its own sequence (0, 1, 2), so the diff treats a change of state as a
        // replaced element rather than a patched one.
        builder.OpenRegion(sequence);
        // The not-syncable state is checked first, so a report that cannot be synced shows the
        // disabled cross even if it has an ExternalId.
        if (!CanBeSynced)
        {
            builder.AddMarkupContent(0, "<button class=\"close mr-auto\" type=\"button\" aria-label=\"Cannot Sync\" title=\"Cannot Upload\" style=\"cursor:default;\" disabled><i class=\"fas fa-times-circle\"></i></button>");
        }
        else if (IsSynced)
        {
            builder.AddMarkupContent(1, "<button class=\"close mr-auto\" type=\"button\" aria-label=\"Synced\" title=\"Uploaded\"><i class=\"fas fa-check-circle\"></i></button>");
        }
        else
        {
            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SyncFitTest));
            builder.AddAttribute(4, "class", "close mr-auto");
            builder.AddAttribute(5, "type", "button");
            builder.AddAttribute(6, "aria-label", "Sync Test");
            builder.AddAttribute(7, "title", "Not Uploaded");
            // Disabled while a sync is running, which blocks a second click until SyncFitTest
            // clears the flag and re-renders.
            builder.AddAttribute(8, "disabled", SyncInProgress);
            builder.AddMarkupContent(9, "<i class=\"fas fa-circle\"></i>");
            builder.CloseElement();
        }
        builder.CloseRegion();
    }

    /// <summary>
    /// Draws one button with an icon and a localized label inside a region keyed by the caller's
    /// sequence, so the same numbers can be reused for each button.
    /// </summary>
    private void RenderActionButton(RenderTreeBuilder builder, int sequence, string ariaLabel, string iconClass, string text, Func<Task> onClick)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", "btn btn-melnelix-default-black ml-auto");
        builder.AddAttribute(3, "style", ActionButtonStyle);
        builder.AddAttribute(4, "aria-label", ariaLabel);
        builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddMarkupContent(6, $"<i class=\"{iconClass} mr-1\"></i> ");
        builder.AddContent(7, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Draws a label and a read-only text input pair. The id ties the label to the input, so each
    /// call needs a distinct id. The readonly attribute is added without a value, which renders it
    /// as a boolean attribute.
    /// </summary>
    private static void RenderReadonlyField(RenderTreeBuilder builder, int sequence, string containerClass, string label, string id, object value, string inputClass = "form-control radius-8")
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", containerClass);
        builder.OpenElement(2, "label");
        builder.AddAttribute(3, "class", "text-label");
        builder.AddAttribute(4, "for", id);
        builder.AddContent(5, label);
        builder.CloseElement();
        builder.OpenElement(6, "input");
        builder.AddAttribute(7, "type", "text");
        builder.AddAttribute(8, "class", inputClass);
        builder.AddAttribute(9, "id", id);
        builder.AddAttribute(10, "readonly");
        builder.AddAttribute(11, "value", value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds a localizer key from the value's runtime type name followed by its text. For example,
    /// a value of type Level whose ToString gives High looks up "LevelHigh". A null value shows
    /// "N/A" instead of reaching the localizer. A key with no resource comes back as the key text
    /// itself, as IStringLocalizer does for missing entries.
    /// </summary>
    private string DescribeComfortValue(object value)
    {
        if (value == null)
        {
            return "N/A";
        }
        return SharedLoc[value.GetType().Name + value.ToString()];
    }

    private void RenderTestDetails(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "bg-gray-light radius-8");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "my-3 ml-2 mr-4");
        builder.OpenElement(8, "span");
        builder.AddAttribute(9, "class", "text-card-header ");
        builder.AddContent(10, Loc["Test Details"]);
        builder.CloseElement();
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "container");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "mt-2 row");

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "col");
        // The employee ID field passes a larger font class than the default used by the other
        // fields.
        RenderReadonlyField(builder, 17, "form-group", Loc["Employee ID"], "employeeId", fitTestReport.PersonIdNumber, "form-control radius-8 exo-400 font-size-16");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "form-row mb-3");
        RenderReadonlyField(builder, 20, "col", SharedLoc["First Name"], "firstName", fitTestReport.PersonFirstName);
        RenderReadonlyField(builder, 21, "col", SharedLoc["Last Name"], "lastName", fitTestReport.PersonLastName);
        builder.CloseElement();
        RenderReadonlyField(builder, 22, "form-group", SharedLoc["Company"], "company", fitTestReport.CompanyName);
        RenderReadonlyField(builder, 23, "form-group", SharedLoc["Location"], "location", fitTestReport.Location);
        RenderReadonlyField(builder, 24, "form-group", SharedLoc["Notes"], "notes", fitTestReport.Notes);
        builder.CloseElement();

        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "col");
        // Both dates are shown in month/day/year order, whatever the user's culture.
        RenderReadonlyField(builder, 27, "form-group", Loc["Last Test Date"], "lastTestDate", fitTestReport.ExamDate.ToString("MM/dd/yyy"));
        RenderReadonlyField(builder, 28, "form-group", Loc["Next Due Date"], "nextDueDate", fitTestReport.DueDate.ToString("MM/dd/yyy"));
        RenderReadonlyField(builder, 29, "form-group", Loc["Device S/N"], "deviceSerialNum", fitTestReport.DeviceSerialNumber);
        RenderReadonlyField(builder, 30, "form-group", Loc["Operator Name"], "operatorName", fitTestReport.OperatorName);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void RenderRespiratorDetails(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "bg-white radius-8 shadow");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "my-3 ml-2 mr-4");
        builder.OpenElement(8, "span");
        builder.AddAttribute(9, "class", "text-card-header ");
        builder.AddContent(10, Loc["Respirator/Protocol Details"]);
        builder.CloseElement();
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "container");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "mt-2 row");

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "col");
        RenderReadonlyField(builder, 17, "form-group", SharedLoc["Respirator"], "respirator", fitTestReport.RespiratorModel);
        RenderReadonlyField(builder, 18, "form-group", Loc["Manufacturer"], "manufacturer", fitTestReport.RespiratorManufacturerName);
        RenderReadonlyField(builder, 19, "form-group", SharedLoc["Model"], "model", fitTestReport.RespiratorModel);
        RenderReadonlyField(builder, 20, "form-group", Loc["Respirator Size"], "respiratorSize", fitTestReport.MaskSize);
        // The comfort fields appear only when the comfort assessment feature is on. Their sequence
        // numbers (21 and 28 to 31) stay reserved, so toggling the feature does not shift the
        // numbers of the fields around them.
        if (AppState.HasComfortAssessment)
        {
            RenderReadonlyField(builder, 21, "form-group", Loc["ComfortScore"], "comfortScore", DescribeComfortValue(fitTestReport.ComfortScore));
        }
        builder.CloseElement();

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "col");
        RenderReadonlyField(builder, 24, "form-group", SharedLoc["Protocol"], "protocol", fitTestReport.ProtocolName);
        RenderReadonlyField(builder, 25, "form-group", Loc["Pass Level"], "passLevel", fitTestReport.RespiratorFitFactorPassLevel);
        RenderReadonlyField(builder, 26, "form-group", Loc["Respirator Style"], "respiratorStyle", fitTestReport.RespiratorStyle);
        RenderReadonlyField(builder, 27, "form-group", Loc["Approval Number"], "approvalNumber", fitTestReport.RespiratorApprovalNIOSH);
        if (AppState.HasComfortAssessment)
        {
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "form-row mb-3");
            RenderReadonlyField(builder, 30, "col", Loc["ComfortUserCompetency"], "comfortUserCompetency", DescribeComfortValue(fitTestReport.ComfortCompetency));
            RenderReadonlyField(builder, 31, "col", Loc["ComfortValidation"], "comfortValidation", DescribeComfortValue(fitTestReport.ComfortValidation));
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void RenderExerciseDetails(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "bg-white radius-8 shadow");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "my-3 ml-2 mr-4");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "container");
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "row");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "col-6");
        builder.OpenElement(14, "span");
        builder.AddAttribute(15, "class", "text-card-header");
        builder.AddContent(16, Loc["Exercise Details"]);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(17, "<div class=\"col\"></div>");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "col d-flex flex-row");
        builder.OpenElement(20, "span");
        builder.AddAttribute(21, "class", "overall-ff-text align-middle");
        builder.AddContent(22, Loc["Overall FF:"]);
        builder.CloseElement();
        // A strict comparison, so a fit factor equal to the pass level counts as a fail. For
        // example, 100 against a pass level of 100 gives "fail", which selects the
        // overall-fail-box and overall-fail-text styles from ReportStyles.
        var overallResult = fitTestReport.OverallFitFactor > fitTestReport.RespiratorFitFactorPassLevel ? "pass" : "fail";
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", $"overall-{overallResult}-box align-middle");
        builder.OpenElement(25, "span");
        builder.AddAttribute(26, "class", $"overall-{overallResult}-text mt-1");
        // The overall value goes through the same formatter as each exercise row, with the N95
        // flag, so both are shown on one scale.
        builder.AddContent(27, RenneRix.FitFactor.ToNormalizedString(fitTestReport.OverallFitFactor, fitTestReport.N95Enabled));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(28, "table");
        builder.AddAttribute(29, "class", "table");
        builder.OpenElement(30, "tr");
        builder.AddAttribute(31, "class", "exercise-tb-header-row");
        builder.OpenElement(32, "th");
        builder.AddContent(33, SharedLoc["Exercise"]);
        builder.CloseElement();
        builder.OpenElement(34, "th");
        builder.AddContent(35, Loc["Duration"]);
        builder.CloseElement();
        builder.OpenElement(36, "th");
        builder.AddContent(37, SharedLoc["Fit Factor"]);
        builder.CloseElement();
        builder.OpenElement(38, "th");
        builder.AddContent(39, Loc["Pass"]);
        builder.CloseElement();
        builder.CloseElement();

        // Rows follow ProtocolExerciseOrder; OrderBy is stable, so exercises with equal order keep
        // their stored order. Every row reuses sequences 40 to 52, as Blazor expects inside loops,
        // and rows are matched by position because no key is set.
        foreach (var exercise in fitTestReport.Exercises.OrderBy(x => x.ProtocolExerciseOrder))
        {
            builder.OpenElement(40, "tr");
            builder.AddAttribute(41, "class", "exercise-tb-data-row");
            builder.OpenElement(42, "td");
            // ToTitleCase changes words such as "deep breathing" to "Deep Breathing" but leaves
            // all-uppercase words unchanged.
            builder.AddContent(43, textInfo.ToTitleCase(exercise.ProtocolExerciseName));
            builder.CloseElement();
            builder.OpenElement(44, "td");
            builder.AddContent(45, exercise.DurationSeconds);
            builder.CloseElement();
            builder.OpenElement(46, "td");
            builder.AddContent(47, RenneRix.FitFactor.ToNormalizedString((double)exercise.FitFactor, fitTestReport.N95Enabled));
            builder.CloseElement();
            builder.OpenElement(48, "td");
            builder.OpenElement(49, "div");
            // The pass and fail badges differ only in class; exercise.Pass decides the colour and
            // the localized Yes or No text.
            builder.AddAttribute(50, "class", exercise.Pass ? "exercise-pass badge-green text-center" : "exercise-fail badge-red text-center");
            builder.OpenElement(51, "span");
            builder.AddContent(52, SharedLoc[exercise.Pass ? "Yes" : "No"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Reads both signature settings fresh on every call and writes them onto the model before
    /// requesting the PDF, so the server renders with the current settings. With the card box
    /// checked, the person and their recent fit tests are fetched as well and sent as a one-element
    /// array to the combined endpoint. Otherwise the model alone goes to the single-report
    /// endpoint.
    /// </summary>
    private async Task<FileResponse> GetReportFile()
    {        
        var isOperatorSignatureSettingEnabled = await AppState.getOperatorSignatureSetting();
        var isEmployeeSignatureSettingEnabled = await AppState.getEmployeeSignatureSetting();

        showOperatorSignature = isOperatorSignatureSettingEnabled;
        showEmployeeSignature = isEmployeeSignatureSettingEnabled;

        fitTestReport.ShowEmployeeSignature = isEmployeeSignatureSettingEnabled ? true : false;
        fitTestReport.ShowOperatorSignature = isOperatorSignatureSettingEnabled ? true : false;

        if (IncludeFitTestCard)
        {
            var person = await ApiClient.Person_GetAsync(fitTestReport.PersonId);
            var personFitTests = await ApiClient.FitTest_ListFiveForUserAsync(fitTestReport.PersonId);
            var combinedFitTestPdfObj = new CombinedPdfModel()
            {
                Person = person,
                FitTest = fitTestReport,
                FitTests = personFitTests
            };
            return await ApiClient.Pdf_MultipleFitTestCombinedPdfAsync(new[] { combinedFitTestPdfObj });
        }

        return await ApiClient.Pdf_FitTestReportAsync(fitTestReport);
    }


    protected async Task SaveReportClicked()
    {
        var file = await GetReportFile();

        if (file != null)
        {
            // The file name joins the last name with the exam time down to the second, so saves of
            // different tests for one person get different names.
            var fileName = $"FitTestReport_{fitTestReport.PersonLastName}_{(fitTestReport.ExamDate.ToString("yyyy-MM-dd-HH-mm-ss"))}.pdf";

            // With leaveOpen false, the reference disposes the response stream once it has been
            // consumed.
            DotNetStreamReference dotNetStreamRef = new(stream: file.Stream, leaveOpen: false);
            

            if (AppState.EnvironmentType == EnvironmentType.BlazorNative)
            {
                string filePath = string.Empty;
                try
                {
                    // Hands the stream and suggested name to the host, which returns the directory
                    // where the file was written. If that fails, the error is logged and filePath
                    // stays empty.
                    filePath = await AppState.OpenFileDirectoryChangingName(dotNetStreamRef.Stream, fileName);
                }
                catch (Exception e)
                {
                    logger.Error(e, e.ToString());
                }

                ModalOptions loadingModalOptions = new ModalOptions()
                {
                    HideCloseButton = true,
                    Position=ModalPosition.MiddleCenter                    
                };

                if (filePath != null)
                {
                    ModalParameters modalParams = new ModalParameters();
                    // The dialog reports success only when a non-blank directory came back.
                    modalParams.Add("isSuccessfulDownload", !string.IsNullOrEmpty(filePath) && !string.IsNullOrWhiteSpace(filePath));

                    var downloadModal = Modal.Show<DownloadingNativeModal>("",
                        parameters:modalParams,
                        loadingModalOptions);
                    // Waiting for the dialog result means the PDF is opened only after the user
                    // dismisses the notice.
                    var modalResult = await downloadModal.Result;

                    
                    OpenWithDefaultProgram(Path.Combine(filePath, fileName));
                }
            }
            else if (AppState.EnvironmentType == EnvironmentType.BlazorWASM)
            {
                // In the browser, the stream reference and file name are passed to the page's
                // openPdf JavaScript function, which handles the download.
                await JSRuntime.InvokeAsync<string>("openPdf", dotNetStreamRef, fileName);
            }
        }
        else
        {
            logger.Error("File doesn't exist for some reason");
            Console.WriteLine("File doesn't exist for some reason");
        }
    }

    /// <summary>
    /// In the browser, no PDF is produced here: the API returns a link built from the report id,
    /// names and signature flags, and the page's viewPDF function opens it. The native host instead
    /// builds the PDF through GetReportFile, saves it to a temp folder, shows a notice and then
    /// opens the file. Any other environment is only logged.
    /// </summary>
    protected async Task ViewReportClicked()
    {
        var isOperatorSignatureSettingEnabled = await AppState.getOperatorSignatureSetting();
        var isEmployeeSignatureSettingEnabled = await AppState.getEmployeeSignatureSetting();

        showOperatorSignature = isOperatorSignatureSettingEnabled;
        showEmployeeSignature = isEmployeeSignatureSettingEnabled;

        fitTestReport.ShowEmployeeSignature = isEmployeeSignatureSettingEnabled ? true : false;
        fitTestReport.ShowOperatorSignature = isOperatorSignatureSettingEnabled ? true : false;


        if (AppState.EnvironmentType == EnvironmentType.BlazorWASM)
        {
            var filePath = await ApiClient.File_CreateEncryptedLinkAsync(fitTestReport.Id, fitTestReport.PersonFirstName, fitTestReport.PersonLastName, fitTestReport.ShowEmployeeSignature, fitTestReport.ShowOperatorSignature);
            await JSRuntime.InvokeAsync<string>("viewPDF", filePath);
        }
        else if (AppState.EnvironmentType == EnvironmentType.BlazorNative)
        {
            var file = await GetReportFile();
            if (file != null)
            {
                DotNetStreamReference dotNetStreamRef = new(stream: file.Stream, leaveOpen: false);
                var viewReportFileName = $"FitTestReport_{fitTestReport.PersonLastName}_{(fitTestReport.ExamDate.ToString("yyyy-MM-dd-HH-mm-ss"))}.pdf";
                var pdfFilePath = AppState.DownloadToTempFolder(dotNetStreamRef, viewReportFileName);

                var loadingModalOptions = new ModalOptions()
                {
                    HideCloseButton = true,
                    Position = ModalPosition.MiddleCenter
                };
                var modalResult = await Modal.Show<ViewReportModal>("", loadingModalOptions).Result;

                OpenWithDefaultProgram(pdfFilePath);
            }
        }
        else
        {
            logger.Error("File doesn't exist for some reason");
            Console.WriteLine("File doesn't exist for some reason");
        }
    }
    /// <summary>
    /// Starts explorer with the path in quotes, so a path containing spaces stays a single argument
    /// and the shell opens the file with its associated program. The using disposes only the
    /// Process object, not the program it started.
    /// </summary>
    public static void OpenWithDefaultProgram(string path)
    {
        using var fileopener = new System.Diagnostics.Process();
        fileopener.StartInfo.FileName = "explorer";
        fileopener.StartInfo.Arguments = $"\"{path}\"";
        fileopener.Start();
    }
    /// <summary>
    /// Opens the email dialog for this report's id and waits for it to close.
    /// </summary>
    protected async Task EmailFitTestClicked()
    {
        ModalOptions loadingModalOptions = new ModalOptions()
        {
            Position = ModalPosition.MiddleCenter,
            Class = "custom-modal-ft-card"

        };
        ModalParameters modalParams = new ModalParameters();
        modalParams.Add("fitTestID", this.fitTestReport.Id);
        var emailFitTestCardModal = Modal.Show<EmailFitTestCard>("", parameters:modalParams, loadingModalOptions);
        var modalResult = await emailFitTestCardModal.Result;
    }

    /// <summary>
    /// Sets the busy flag and re-renders before the call so the sync button is disabled during the
    /// request. A non-null result stores the external id, so the final re-render shows the uploaded
    /// check instead of the button.
    /// </summary>
    protected async Task SyncFitTest()
    {
        SyncInProgress = true;
        StateHasChanged();
        var fitTestStructure = await ApiClient.Integration_SyncFitTestAsync(fitTestReport.Id);
        if (fitTestStructure != null)
        {
            fitTestReport.ExternalId = fitTestStructure.ExternalId;
        }
        SyncInProgress = false;
        StateHasChanged();
    }

}
