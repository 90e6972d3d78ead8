/*
 * Shows the outcome of an import check that found no errors and lets the user either back out or
 * run the real import. When the component starts, SplitResults reads the record groups from the
 * ImportResults parameter into per-category lists and totals. BuildRenderTree then draws a
 * heading, one collapsible section per non-empty category with a table component inside, and the
 * buttons. Each time parameters are set, the device list for the validation table is fetched while
 * a spinner is shown. Cancel reports false through OnContinue; Continue calls RunImport, which
 * sends the uploaded file to the API and writes the outcome back onto that file, then reports
 * true.
 */
using Api.Client;
using Blazored.LocalStorage;
using Blazored.Modal.Services;
using BlazorSharedUI.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Serilog;
using System.ComponentModel;
using System.Security.Claims;

namespace BlazorSharedUI.Components
{
    [Authorize]
    public class ImportRecordsNoError : ComponentBase
    {
        /// <summary>
        /// Supplies the environment type that picks the Continue handler, and loads user info
        /// before devices are fetched.
        /// </summary>
        [Inject] private IAppState AppState { get; set; }
        [Inject] private Api.Client.Factories.BaseClientFactory ClientFactory { get; set; }
        [Inject] private IStringLocalizer<ImportRecordsNoError> Loc { get; set; }
        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        /// <summary>
        /// Receives false when the user cancels or goes back, and true after Continue finishes
        /// RunImport without throwing.
        /// </summary>
        [Parameter] public EventCallback<bool> OnContinue { get; set; }
        /// <summary>
        /// Holds the records grouped in dictionaries keyed by ImportResult; SplitResults reads from
        /// them.
        /// </summary>
        [Parameter] public ImportResultModel ImportResults { get; set; }
        /// <summary>
        /// The single file RunImport sends; its Result, IsImported and ErrorMessage are written
        /// back after the call.
        /// </summary>
        [Parameter] public UploadedFile UploadedFiles { get; set; }
        [Parameter] public int Check { get; set; }
        /// <summary>
        /// A client is requested from the factory on every access, since this is an
        /// expression-bodied property.
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();

        /// <summary>
        /// One logger shared by all instances, tagged with this component's type as its context.
        /// </summary>
        private static readonly ILogger logger = Log.ForContext<ImportRecordsNoError>();

        /// <summary>
        /// Starts as an empty list so the validation table gets a non-null device list even before,
        /// or without, a successful fetch in OnParametersSetAsync.
        /// </summary>
        private List<ManageDeviceModel> Devices = new List<ManageDeviceModel>();

        /// <summary>
        /// Lists filled by SplitResults; the New ones feed the first subsection of each category.
        /// </summary>
        private IEnumerable<FitTestReportModel> NewFitTests { get; set; }
        private IEnumerable<PersonSummaryModel> NewPeople { get; set; }
        private IEnumerable<SelectRespiratorModel> NewRespirators { get; set; }
        private IEnumerable<ProtocolModel> NewProtocols { get; set; }
        private IEnumerable<ValidationCheckModel> NewValidations { get; set; }

        /// <summary>
        /// Always set to empty lists by SplitResults, so their subsections are skipped by
        /// RenderSubsection.
        /// </summary>
        private IEnumerable<FitTestReportModel> UpdatedFitTests { get; set; }
        private IEnumerable<PersonSummaryModel> UpdatedPeople { get; set; }
        private IEnumerable<SelectRespiratorModel> UpdatedRespirators { get; set; }
        private IEnumerable<ProtocolModel> UpdatedProtocols { get; set; }
        private IEnumerable<ValidationCheckModel> UpdatedValidations { get; set; }

        /// <summary>
        /// Per-category totals. A category whose total is zero is not rendered, and when all five
        /// are zero the no-data heading and the Go Back button are chosen.
        /// </summary>
        private int NumberOfFitTests { get; set; }
        private int NumberOfPeople { get; set; }
        private int NumberOfRespirators { get; set; }
        private int NumberOfProtocols { get; set; }
        private int NumberOfValidations { get; set; }
        /// <summary>
        /// While true, BuildRenderTree draws only the spinner in place of the whole summary.
        /// </summary>
        private bool isLoading { get; set; }

        // 250 MB
        private const int MaxFileSize = 262144000;

        /// <summary>
        /// Raw markup drawn alone while loading; its classes are styled by StyleMarkup.
        /// </summary>
        private const string SpinnerMarkup =
            "<div class=\"container-spinner\"><div class=\"spinner-wrapper\"><div class=\"spinner-border\"></div></div></div>";

        /// <summary>
        /// Icons placed before the heading text: the warning one when there is nothing to import,
        /// the check one otherwise.
        /// </summary>
        private const string WarningIconMarkup =
            "<i class=\"fas fa-exclamation-triangle\" style=\"font-size: 3em; color: orange;vertical-align: bottom; margin-right:15px;\"></i>";

        private const string SuccessIconMarkup =
            "<i class=\"fas fa-check-circle\" style=\"font-size: 3em; color: green; vertical-align: bottom; margin-right:15px;\"></i>";

        /// <summary>
        /// Emitted after the outer div on every render, including while loading, so the spinner
        /// classes are styled too.
        /// </summary>
        private const string StyleMarkup = @"<style>
    .container {
        display: flex;
        justify-content: space-between; /* Optional: Adds space between the components */
        gap: 10px; /* Optional: Space between components */
    }

    .container-spinner {
        display: flex;
        justify-content: center; /* Centers horizontally */
        align-items: center; /* Centers vertically */
    }

    .component {
        flex: 1; /* Optional: Make both components take equal space */
        padding: 10px;
        border: 1px solid #ccc;
    }

    .spinner-wrapper {
        margin-top: 5rem;
        margin-bottom: 5rem;
    }

    .spinner-border {
        width: 5rem; /* Increase the size */
        height: 5rem; /* Increase the size */
        border-width: 0.5rem; /* Make the spinner border thicker */
        border-style: solid;
        border-color: #29ABE2 transparent transparent transparent; /* Customize color */
        border-radius: 50%;
    }
</style>";

        /// <summary>
        /// Builds the markup by hand. Each helper call is wrapped in its own region so the helper
        /// can start its sequence numbers at zero without clashing with numbers used here or by
        /// other helpers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // While loading nothing else is emitted, so headings, tables and buttons disappear
            // until endLoading runs.
            if (isLoading)
            {
                builder.AddMarkupContent(1, SpinnerMarkup);
            }
            else
            {
                // The heading depends only on the five totals computed by SplitResults.
                if (NoRecordsToImport())
                {
                    builder.OpenRegion(2);
                    RenderHeading(builder, WarningIconMarkup, Loc["NoDataToImport"], Loc["MessageNoDataToImport"], false);
                    builder.CloseRegion();
                }
                else
                {
                    builder.OpenRegion(3);
                    RenderHeading(builder, SuccessIconMarkup, Loc["NoErrorOnImport"], Loc["SeeDetails"], true);
                    builder.CloseRegion();
                }

                // Categories appear in a fixed order; each lambda tells RenderCategory which table
                // component to use and under which parameter name the rows are passed.
                builder.OpenRegion(4);
                // Fit tests go to DashboardTable under AllTableData_Import, while the other tables
                // take AllTableData.
                RenderCategory(builder, Loc["FitTest"], " (", NumberOfFitTests,
                    Loc["NewFitTests"], NewFitTests, Loc["UpdatedFitTests"], UpdatedFitTests,
                    (b, items) => RenderTable<DashboardTable>(b, "AllTableData_Import", items));
                builder.CloseRegion();

                builder.OpenRegion(5);
                // The count prefix here has two spaces, so this summary shows an extra space
                // before the parenthesis.
                RenderCategory(builder, Loc["People"], "  (", NumberOfPeople,
                    Loc["NewPeople"], NewPeople, Loc["UpdatedPeople"], UpdatedPeople,
                    (b, items) => RenderTable<PeopleTable>(b, "AllTableData", items));
                builder.CloseRegion();

                builder.OpenRegion(6);
                RenderCategory(builder, Loc["Respirators"], " (", NumberOfRespirators,
                    Loc["NewRespirator"], NewRespirators, Loc["UpdatedRespirator"], UpdatedRespirators,
                    (b, items) => RenderTable<RespiratorsTable>(b, "AllTableData", items));
                builder.CloseRegion();

                builder.OpenRegion(7);
                RenderCategory(builder, SharedLoc["Protocol"], " (", NumberOfProtocols,
                    Loc["NewProtocols"], NewProtocols, Loc["UpdatedProtocols"], UpdatedProtocols,
                    (b, items) => RenderTable<CustomProtocolsTable>(b, "AllTableData", items));
                builder.CloseRegion();

                builder.OpenRegion(8);
                // Validation checks also need the device list, so they build the ValidationTable
                // directly instead of going through RenderTable.
                RenderCategory(builder, SharedLoc["Validation Check"], " (", NumberOfValidations,
                    Loc["NewValidation"], NewValidations, Loc["UpdatedValidation"], UpdatedValidations,
                    (b, items) =>
                    {
                        b.OpenComponent<ValidationTable>(0);
                        b.AddAttribute(1, "AllTableData", items);
                        b.AddAttribute(2, "AllDevices", Devices);
                        b.AddAttribute(3, "isImporting", true);
                        b.CloseComponent();
                    });
                builder.CloseRegion();

                builder.OpenRegion(9);
                RenderButtons(builder);
                builder.CloseRegion();
            }
            builder.CloseElement();
            builder.AddMarkupContent(10, StyleMarkup);
        }

        /// <summary>
        /// Draws an icon with a title row and a message row beneath it. When hideWhileLoading is
        /// set, both rows carry a hidden attribute bound to isLoading; since this is only called
        /// from the non-loading branch, that value is false when rendered.
        /// </summary>
        private void RenderHeading(RenderTreeBuilder builder, string iconMarkup, string title, string message, bool hideWhileLoading)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-row mb-3");
            if (hideWhileLoading)
            {
                builder.AddAttribute(2, "hidden", isLoading);
            }
            builder.AddMarkupContent(3, iconMarkup);
            builder.OpenElement(4, "h5");
            builder.AddAttribute(5, "class", "d-inilne-block exo-600");
            builder.AddAttribute(6, "style", "font-size: 30px; display:flex; align-items:flex-end;");
            builder.AddContent(7, title);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "row");
            if (hideWhileLoading)
            {
                builder.AddAttribute(10, "hidden", isLoading);
            }
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "col");
            builder.OpenElement(13, "h6");
            builder.AddAttribute(14, "class", "d-inilne-block exo-500");
            builder.AddAttribute(15, "style", "font-size: 20px;");
            builder.AddContent(16, message);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Draws one collapsible details block for a category, then nested blocks for new and
        /// updated items. With a total of 3 the summary reads, for example, Respirators (3).
        /// Nothing is drawn when total is zero or negative, and renderTable is handed to each
        /// subsection unchanged.
        /// </summary>
        private void RenderCategory<TItem>(RenderTreeBuilder builder, string title, string countPrefix, int total,
            string newTitle, IEnumerable<TItem> newItems, string updatedTitle, IEnumerable<TItem> updatedItems,
            Action<RenderTreeBuilder, List<TItem>> renderTable)
        {
            if (total <= 0)
            {
                return;
            }

            builder.OpenElement(0, "details");
            builder.AddAttribute(1, "style", "margin-left: 20px; font-size:20px");
            builder.AddAttribute(2, "hidden", isLoading);
            builder.OpenElement(3, "summary");
            builder.AddAttribute(4, "class", "d-inilne-block exo-600");
            builder.AddContent(5, title);
            // The summary text is built from title, countPrefix, total and a closing parenthesis,
            // added as separate content pieces.
            builder.AddContent(6, countPrefix);
            builder.AddContent(7, total);
            builder.AddContent(8, ")");
            builder.CloseElement();

            // Both subsections use the same region-wrapped helper, so their inner sequence numbers
            // can repeat.
            builder.OpenRegion(9);
            RenderSubsection(builder, newTitle, newItems, renderTable);
            builder.CloseRegion();

            builder.OpenRegion(10);
            RenderSubsection(builder, updatedTitle, updatedItems, renderTable);
            builder.CloseRegion();

            builder.CloseElement();
        }

        /// <summary>
        /// Draws a nested details block titled with the item count, with the table inside. Null or
        /// empty item sets draw nothing, which is how the always-empty updated lists vanish. The
        /// items are enumerated for the check, again for the count and once more by ToList, which
        /// gives the table a concrete List.
        /// </summary>
        private static void RenderSubsection<TItem>(RenderTreeBuilder builder, string title, IEnumerable<TItem> items,
            Action<RenderTreeBuilder, List<TItem>> renderTable)
        {
            if (items == null || items.Count() == 0)
            {
                return;
            }

            builder.OpenElement(0, "details");
            builder.AddAttribute(1, "style", "margin-left: 20px; font-size:20px");
            builder.OpenElement(2, "summary");
            builder.AddAttribute(3, "class", "d-inilne-block exo-600");
            builder.AddContent(4, title);
            builder.AddContent(5, " (");
            builder.AddContent(6, items.Count());
            builder.AddContent(7, ")");
            builder.CloseElement();
            builder.OpenRegion(8);
            renderTable(builder, items.ToList());
            builder.CloseRegion();
            builder.CloseElement();
        }

        /// <summary>
        /// Adds the table component with the rows under the given parameter name and isImporting
        /// set to true. Data is typed as object, so nothing here checks that the name and type
        /// match what the table declares.
        /// </summary>
        private static void RenderTable<TTable>(RenderTreeBuilder builder, string dataParameter, object data) where TTable : Microsoft.AspNetCore.Components.IComponent
        {
            builder.OpenComponent<TTable>(0);
            builder.AddAttribute(1, dataParameter, data);
            builder.AddAttribute(2, "isImporting", true);
            builder.CloseComponent();
        }

        /// <summary>
        /// With nothing to import there is only a Go Back button; otherwise there is a Cancel
        /// button and a Continue button. Both back-out buttons call CancelImport.
        /// </summary>
        private void RenderButtons(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-13 d-flex justify-content-end");
            if (NoRecordsToImport())
            {
                // The hidden attribute is set only on this branch's container; isLoading is false
                // whenever this is drawn.
                builder.AddAttribute(2, "hidden", isLoading);
                RenderButton(builder, 3, CancelImport, "exo-700 btn btn-melnelix-primary", "min-width:5rem; margin-right:15px", Loc["GoBack"]);
            }
            else
            {
                RenderButton(builder, 4, CancelImport, "exo-700 btn btn-melnelix-secondary", "min-width:5rem; margin-right:15px", Loc["CancelImport"]);
                // The web host uses ContinueImport; any other environment uses
                // ContinueImportNative, which yields once before importing so the spinner can
                // show.
                Func<Task> continueAction = AppState.EnvironmentType == EnvironmentType.Web
                    ? new Func<Task>(ContinueImport)
                    : new Func<Task>(ContinueImportNative);
                RenderButton(builder, 5, continueAction, "exo-700 btn btn-melnelix-primary", "min-width:5rem", Loc["ContinueImport"]);
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Each button is wrapped in a region keyed by sequence, so all buttons reuse the inner
        /// numbers 0 to 4. The callback is created with this component as receiver, so the
        /// component re-renders after the handler completes.
        /// </summary>
        private void RenderButton(RenderTreeBuilder builder, int sequence, Func<Task> onClick, string cssClass, string style, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(2, "class", cssClass);
            builder.AddAttribute(3, "style", style);
            builder.AddContent(4, text);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Tells the parent to leave this step without importing.
        /// </summary>
        private async Task CancelImport()
        {
            await OnContinue.InvokeAsync(false);
        }

        /// <summary>
        /// Shows the spinner, runs the import and then reports true. The parent sees the outcome
        /// through the file's Result or ErrorMessage, which RunImport sets. The finally block
        /// removes the spinner even when an exception escapes.
        /// </summary>
        private async Task ContinueImport()
        {
            startLoading();
            try
            {
                await RunImport();
                await OnContinue.InvokeAsync(true);
            }
            finally
            {
                endLoading();
            }
        }

        /// <summary>
        /// Same flow as ContinueImport, with an extra render request and a one-millisecond delay
        /// before the import. Awaiting the delay yields to the renderer, so the spinner can be
        /// drawn before RunImport starts its work.
        /// </summary>
        private async Task ContinueImportNative()
        {
            startLoading();
            StateHasChanged();
            try
            {
                await Task.Delay(1);
                await RunImport();
                await OnContinue.InvokeAsync(true);
            }
            finally
            {
                endLoading();
            }
        }

        /// <summary>
        /// Runs once per component instance, so the lists and totals are built from the first
        /// ImportResults value only.
        /// </summary>
        protected override void OnInitialized()
        {
            SplitResults();
        }

        /// <summary>
        /// Runs on the first render and each time the parent passes parameters, showing the spinner
        /// while user info and the device list are loaded. A failed device request is logged at
        /// Debug level and leaves Devices as it was, starting from an empty list.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            startLoading();

            // Ensures user info is loaded before the device request is made.
            await AppState.GetUserInfoIfNull();
            try
            {
                var devices = await ApiClient.RenneRix_ListAsync();
                Devices = devices.ToList();
            }
            catch (Exception e) { logger.Debug(e.Message);}

            endLoading();
        }

        private void SplitResults(){
            // Each Valid* dictionary must contain the keys this method reads, or the indexer
            // throws. Fit tests, protocols and validation checks use only the RecordCreated entry,
            // while people and respirators also take in Confirmed (RecordUpdated) ones.
            NewFitTests = ImportResults.ValidTests[ImportResult.RecordCreated];
            // Updated lists are always empty here, so each total equals its New count and only the
            // New subsection is ever drawn.
            UpdatedFitTests = new List<FitTestReportModel>();
            // Fit test totals are added with += starting from zero; SplitResults runs only once,
            // from OnInitialized.
            NumberOfFitTests += NewFitTests.Count();
            NumberOfFitTests += UpdatedFitTests.Count();

            NewPeople = ImportResults.ValidPeople[ImportResult.RecordCreated];
            // Confirmed people are listed together with new people. For example, 3 RecordCreated and
            // 2 Confirmed entries give NumberOfPeople = 5.
            NewPeople = NewPeople.Concat(ImportResults.ValidPeople[ImportResult.Confirmed]).ToList();
            UpdatedPeople = new List<PersonSummaryModel>();
            NumberOfPeople = NewPeople.Count() + UpdatedPeople.Count();

            NewRespirators = ImportResults.ValidRespirators[ImportResult.RecordCreated];
            // Confirmed entries are joined the same way as for people; for example, 2 created and
            // 1 confirmed respirators give NumberOfRespirators = 3.
            NewRespirators = NewRespirators.Concat(ImportResults.ValidRespirators[ImportResult.Confirmed]).ToList() ;

            UpdatedRespirators = new List<SelectRespiratorModel>();
            NumberOfRespirators = NewRespirators.Count() + UpdatedRespirators.Count();

            NewProtocols = ImportResults.ValidProtocols[ImportResult.RecordCreated];
            UpdatedProtocols = new List<ProtocolModel>();
            NumberOfProtocols = NewProtocols.Count() + UpdatedProtocols.Count();

            NewValidations = ImportResults.ValidValidationChecks[ImportResult.RecordCreated];
            UpdatedValidations = new List<ValidationCheckModel>();
            NumberOfValidations = NewValidations.Count() + UpdatedValidations.Count();
        }

        /// <summary>
        /// Sets the loading flag and asks for a render right away, so the spinner appears before
        /// any awaited work in the caller.
        /// </summary>
        private void startLoading()
        {
            isLoading = true;
            StateHasChanged();
        }

        /// <summary>
        /// Clears the flag and renders again, bringing back the summary and buttons.
        /// </summary>
        private void endLoading()
        {
            isLoading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Sends the uploaded file to the API and records the outcome on it. Returns null when
        /// there is no file, when it holds neither bytes nor text, when a non-text file lacks its
        /// browser file, or after a caught API error; otherwise it returns the server's result.
        /// </summary>
        private async Task<ImportResultModel> RunImport()
        {
            var file = UploadedFiles;

            // The file is skipped only when RawDataBytes is empty and RawData is null or empty;
            // having either one is enough to go on.
            if (file != null && !(file.RawDataBytes.Length == 0 && string.IsNullOrEmpty(file.RawData)))
            {
                string errorMessage = "";

                try
                {
                    ImportResultModel result;
                    // The extension check is exact and case-sensitive, so .mfdb and .json files
                    // are sent as text from RawData and every other extension goes as a binary
                    // upload.
                    if (file.Extension == ".mfdb" || file.Extension == ".json")
                    {
                        result = await ApiClient.Import_RunImportMfdbAsync(file.RawData);
                    }
                    else
                    {
                        // The binary path needs the browser file for its name and content type.
                        if(file.File == null)
                        {
                            return null;
                        }

                        var browserFile = file.File;
                        // The bytes already held in RawDataBytes are wrapped in a new stream; the
                        // browser file itself is not read again here.
                        FileParameter fileParameter = new FileParameter(new MemoryStream(file.RawDataBytes), browserFile.Name, browserFile.ContentType);
                        result = await ApiClient.Import_ImportDBFileAsync(fileParameter, browserFile.Name);
                    }
                    // The result is stored on the file whatever its status, but IsImported is set
                    // only for ImportResult.Ok.
                    file.Result = result;

                    if(result.Result == ImportResult.Ok)
                    {
                        file.IsImported = true;
                    }

                    StateHasChanged();
                    return result; // Success
                }
                catch (SwaggerException<string> ex)
                {
                    // The typed exception is handled first so a non-empty response body in
                    // ex.Result can be used as the message; otherwise its Message is used.
                    logger.Error(ex, "Import failed");
                    errorMessage = string.IsNullOrEmpty(ex.Result) ? ex.Message : ex.Result;
                }
                catch (SwaggerException ex)
                {
                    // Any other exception of this kind falls back to its Message.
                    logger.Error(ex, "Import failed");
                    errorMessage = ex.Message;
                }

                // This is reached only after a SwaggerException, so the file's ErrorMessage is set
                // to the error details. Other exception types are not caught and propagate to the
                // click handler.
                file.ErrorMessage = errorMessage;
                StateHasChanged();
            }

            return null; // signal failure
        }

        /// <summary>
        /// True only when all five category totals are zero; it selects the warning heading and the
        /// lone Go Back button.
        /// </summary>
        private bool NoRecordsToImport()
        {
            return NumberOfFitTests == 0 && NumberOfPeople == 0 && NumberOfRespirators == 0 && NumberOfProtocols == 0 && NumberOfValidations == 0;
        }
    }
}
