/*
 * Renders a filterable, sortable table of fit test results with per-row actions and bulk PDF
 * export, building the markup by hand in BuildRenderTree. OnInitializedAsync fills AllTableData
 * either from a passed-in import list or from the API, and TableData holds the view derived from
 * it. The search, status and date inputs each set a filter field and call RefreshTableData, which
 * rebuilds TableData from AllTableData, while the sort handlers reorder TableData and swap the
 * header icons. The bulk download and email actions read TableData, so they work on the rows
 * currently shown, and they fetch full reports from the API before opening a modal.
 */
using Api.Client;
using Api.Client.Factories;
using Blazored.LocalStorage;
using Blazored.Modal;
using Blazored.Modal.Services;
using BlazorSharedUI.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Serilog;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Net.Http.Json;
using System.Runtime.CompilerServices;
using System.Security.Claims;
using BlazorSharedUI.Shared;

namespace BlazorSharedUI.Components
{
    [Authorize]
    public class DashboardTable : ComponentBase
    {
        /// <summary>
        /// One Serilog logger shared by all instances, tagged with this class as its source
        /// context.
        /// </summary>
        private static readonly ILogger logger = Log.ForContext<DashboardTable>();

        /// <summary>
        /// Asks the factory for a client on every access; nothing is cached in this component.
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();
        [CascadingParameter]
        public IModalService Modal { get; set; } = default!;
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        [Inject] private BaseClientFactory ClientFactory { get; set; } = default!;
        [Inject] private IAppState AppState { get; set; } = default!;
        [Inject] private IStringLocalizer<DashboardTable> Loc { get; set; }

        /// <summary>
        /// The full unfiltered set of rows. On the import path OnInitializedAsync replaces it with
        /// the converted import list, and RefreshTableData always restarts from it.
        /// </summary>
        [Parameter] public FitTestData[] AllTableData { get; set; } = new FitTestData[0];

        /// <summary>
        /// The rows that are rendered and that the bulk actions use: a filtered copy of
        /// AllTableData, possibly reordered by a sort handler. It is null until OnInitializedAsync
        /// or the first render assigns it.
        /// </summary>
        private IEnumerable<FitTestData> TableData { get; set; } = default!;
        /// <summary>
        /// Reports handed in by a parent; they become rows only when isImporting is also true and
        /// the list has items.
        /// </summary>
        [Parameter] public List<FitTestReportModel>? AllTableData_Import { get; set; }
        /// <summary>
        /// When true, the More menu and the two per-row action cells are left out of the render.
        /// </summary>
        [Parameter] public bool isImporting { get; set; } = false;

        private string SearchString { get; set; } = default!;
        /// <summary>
        /// Null means no status filter; true keeps passing rows and false keeps failing rows.
        /// </summary>
        private bool? FilterStatus { get; set; } = default!;
        /// <summary>
        /// Bounds set from the date inputs; either may be null, which leaves that side of the range
        /// open.
        /// </summary>
        private DateTime? startdate { get; set; } = default!;
        private DateTime? enddate { get; set; } = default!;
        /// <summary>
        /// Refreshed from AppState before each report fetch and passed to the API, which uses them
        /// to decide whether the employee and operator signatures appear in the reports.
        /// </summary>
        public bool showEmployeeSignature { get; set; }
        public bool showOperatorSignature { get; set; }

        /// <summary>
        /// Integration status for the organization. It is loaded only on the web; otherwise it
        /// stays null and no sync column appears.
        /// </summary>
        private OrganizationIntegrationsModel OrgIntegrationInfo { get; set; }

        /// <summary>
        /// True only when the integrations map has a Cority Respirator Manager entry and that entry
        /// reports Connected; a null OrgIntegrationInfo gives false through the null-conditional
        /// comparison.
        /// </summary>
        private bool IsCorityConnected => OrgIntegrationInfo?.Integrations.ContainsKey(IntegrationType.CorityRespiratorManager.ToString()) == true
            && OrgIntegrationInfo.Integrations[IntegrationType.CorityRespiratorManager.ToString()].Connected;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Builds the markup directly on the render tree. Sequence numbers are fixed literals
            // so the diff can match elements across renders. Each helper method opens a region at
            // one number and restarts its own numbering from zero inside it, so its inner numbers
            // never clash with the ones used here.
            builder.OpenElement(0, "div");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "form-row");

            //Search box
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "form-group col-md-4");
            AddLabel(builder, 5, "text-melnelix-grey", "inputSearch", (string)Loc["Search for previous"]);
            builder.OpenElement(6, "input");
            builder.AddAttribute(7, "type", "text");
            builder.AddAttribute(8, "class", "form-control radius-8");
            builder.AddAttribute(9, "id", "inputSearch");
            builder.AddAttribute(10, "placeholder", (string)SharedLoc["Search"]);
            // Fires on every keystroke, so the filters are reapplied while the user types.
            builder.AddAttribute(11, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => UpdateSearchString((string)e.Value)));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(12, "\n");

            //Status filter
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "form-group col-md-2");
            AddLabel(builder, 15, "text-melnelix-grey", "inputStatus", (string)SharedLoc["Status"]);
            builder.OpenElement(16, "select");
            builder.AddAttribute(17, "id", "inputStatus");
            builder.AddAttribute(18, "class", "form-control radius-8");
            // The selected option's value reaches UpdateStatus, which maps it to FilterStatus.
            builder.AddAttribute(19, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => UpdateStatus((string)e.Value)));
            AddOption(builder, 20, "0", (string)SharedLoc["All"], true);
            AddOption(builder, 21, "1", (string)SharedLoc["PASS"]);
            AddOption(builder, 22, "2", (string)SharedLoc["FAIL"]);
            // This option has no value attribute, so under HTML rules the select reports its text
            // instead, and UpdateStatus treats that like All.
            AddOption(builder, 23, null, "...");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(24, "\n\n");

            //Date range filter
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "form-group col-md-2");
            builder.AddAttribute(27, "style", "min-width:200px");
            // When the pointer leaves the whole date group, the dropdown closes, so the menu needs
            // no outside-click handling.
            builder.AddAttribute(28, "onmouseleave", EventCallback.Factory.Create(this, HideDatesDropdown));
            AddLabel(builder, 29, "text-melnelix-grey", "inputDate", (string)Loc["Dates"]);
            builder.OpenElement(30, "button");
            builder.AddAttribute(31, "class", "dropdown-toggle form-control radius-8 exo-400 font-size-14 px-2");
            builder.AddAttribute(32, "style", "min-width:200px");
            builder.AddAttribute(33, "type", "button");
            builder.AddAttribute(34, "onclick", EventCallback.Factory.Create(this, ToggleDatesDropdown));
            // Shows the chosen range, with placeholders for any bound that is not set.
            builder.AddContent(35, DateRangeDisplay(startdate, enddate));
            builder.CloseElement();
            builder.AddMarkupContent(36, "\n");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "dropdown-menu mt-n1 ml-2");
            // Visibility depends only on ShowDatesDropdown; the toggle and mouseleave handlers
            // flip it, and the next render applies it.
            builder.AddAttribute(39, "style", "display: " + (ShowDatesDropdown ? "block" : "none"));
            AddDateInput(builder, 40, "startdate", (string)Loc["StartDate"], ChangeStartDate);
            builder.AddMarkupContent(41, "\n");
            AddDateInput(builder, 42, "enddate", (string)Loc["EndDate"], ChangeEndDate);
            builder.CloseElement();
            builder.CloseElement();

            //More actions
            if (!isImporting)
            {
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "form-group col-md-2 mx-2");
                builder.AddAttribute(45, "onmouseleave", EventCallback.Factory.Create(this, HideMoreDropdown));
                builder.AddMarkupContent(46, "<label class=\"text-melnelix-grey\" for=\"downloadPdf\"> &nbsp; </label>\n");
                builder.OpenElement(47, "button");
                builder.AddAttribute(48, "class", "dropdown-toggle form-control radius-8");
                builder.AddAttribute(49, "type", "button");
                builder.AddAttribute(50, "onclick", EventCallback.Factory.Create(this, ToggleMoreDropdown));
                builder.AddContent(51, (string)Loc["More"]);
                builder.CloseElement();
                builder.AddMarkupContent(52, "\n");
                builder.OpenElement(53, "div");
                builder.AddAttribute(54, "class", "dropdown-menu mt-n1");
                builder.AddAttribute(55, "style", "display: " + (ShowDropdownMore ? "block" : "none"));
                // Both items run the same bulk download; the flag chooses plain reports or
                // combined reports per person.
                AddMoreMenuItem(builder, 56, "fa fa-cloud-download-alt", "downloadPdf", (string)Loc["DownloadFitTestReports"], () => DownloadMultipleFittestsPdf(false));
                AddMoreMenuItem(builder, 57, "fa fa-cloud-download-alt", "downloadPdf", (string)Loc["DownloadCombinedFitTestReports"], () => DownloadMultipleFittestsPdf(true));
                // Email is offered only in the browser build; the native build shows just the two
                // download items.
                if (AppState.EnvironmentType == EnvironmentType.BlazorWeb)
                {
                    AddMoreMenuItem(builder, 58, "fa fa-envelope", "emailPdf", (string)Loc["EmailPdfDocuments"], EmailCombinedPdfsClicked);
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(59, "\n\n");

            //Fit test table
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "w-100");
            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", "card radius-8 shadow");
            builder.OpenElement(64, "div");
            builder.AddAttribute(65, "class");
            builder.OpenElement(66, "table");
            builder.AddAttribute(67, "id", "datatable");
            builder.AddAttribute(68, "class", "table dashboardTable");
            builder.AddAttribute(69, "style", "width:100%");
            builder.OpenElement(70, "thead");
            builder.AddAttribute(71, "class", "bg-gray-light");
            builder.OpenElement(72, "tr");
            // Each header's icon class comes from a field that the sort handlers swap, and
            // clicking the icon, not the header text, runs the sort.
            AddSortHeader(builder, 73, NameSortIcon, SortByName, (string)SharedLoc["Name"]);
            AddSortHeader(builder, 74, EmployeeIdSortIcon, SortByEmployeeId, (string)SharedLoc["EmployeeId"]);
            AddSortHeader(builder, 75, CompanySortIcon, SortByCompany, (string)SharedLoc["Company"]);
            AddSortHeader(builder, 76, DateSortIcon, SortByTestDate, (string)Loc["Test Date"]);
            AddSortHeader(builder, 77, ResultSortIcon, SortByResult, (string)Loc["Result"]);
            // Adds the header for the sync status column; the row loop adds the matching cell
            // under the same condition, so the columns line up.
            if (IsCorityConnected)
            {
                builder.AddMarkupContent(78, "<th>&nbsp;</th>");
            }
            // Blank headers for the download and card button columns.
            builder.AddMarkupContent(79, "<th>&nbsp;</th>\n");
            builder.AddMarkupContent(80, "<th>&nbsp;</th>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(81, "\n");
            builder.OpenElement(82, "tbody");

            // The first render can run before OnInitializedAsync has filled TableData, so a null
            // TableData falls back to the full list. ShowAllTableData also restores the full list
            // when filtering left it empty but no search text, status or date bound is set.
            if (TableData == null || ShowAllTableData())
            {
                TableData = AllTableData;
            }

            // After a sort, TableData is a deferred OrderBy over the previous view, so the
            // ordering is evaluated here on each render.
            foreach (FitTestData test in TableData)
            {
                builder.OpenElement(83, "tr");
                builder.OpenElement(84, "td");
                builder.AddContent(85, test.Name);
                builder.CloseElement();
                builder.OpenElement(86, "td");
                builder.AddContent(87, test.EmployeeID);
                builder.CloseElement();
                builder.OpenElement(88, "td");
                builder.AddContent(89, test.Company);
                builder.CloseElement();
                builder.OpenElement(90, "td");
                // Keeps only the text before the first " -", so a default DateTimeOffset string
                // ending in an offset such as -04:00 loses that offset. A null TestDate produces
                // an empty cell.
                builder.AddContent(91, test.TestDate.ToString()?.Split(" -")?[0]);
                builder.CloseElement();

                // Pass or fail was decided when the row was built, by comparing the overall fit
                // factor with the respirator's pass level.
                if (test.Result)
                {
                    AddResultBadge(builder, 92, "badge-green text-center", (string)SharedLoc["PASS"]);
                }
                else
                {
                    AddResultBadge(builder, 93, "badge-red text-center", (string)SharedLoc["FAIL"]);
                }

                if (IsCorityConnected)
                {
                    builder.OpenElement(94, "td");
                    // A row that cannot be synced shows the cross even when IsSynced is set,
                    // because CanBeSynced is checked first.
                    if (!test.CanBeSynced)
                    {
                        builder.AddMarkupContent(95, "<i class=\"fas fa-times-circle\" title=\"Cannot Upload\"></i>");
                    }
                    else if (test.IsSynced)
                    {
                        builder.AddMarkupContent(96, "<i class=\"fas fa-check-circle\" title=\"Uploaded\"></i>");
                    }
                    else
                    {
                        builder.AddMarkupContent(97, "<i class=\"fas fa-circle\" title=\"Not Uploaded\"></i>");
                    }
                    builder.CloseElement();
                }

                if (!isImporting)
                {
                    builder.OpenElement(98, "td");
                    builder.OpenElement(99, "button");
                    // The foreach variable is fresh on each iteration, so each button captures its
                    // own row's id.
                    builder.AddAttribute(100, "onclick", EventCallback.Factory.Create(this, () => OpenFitTest(test.id)));
                    builder.AddAttribute(101, "class", "exo-700 pl-3 btn btn-download");
                    builder.AddMarkupContent(102, "<i class=\"fas fa-download\"></i>");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(103, "\n");
                    builder.OpenElement(104, "td");
                    // The card button appears only for passing tests taken within the last 12
                    // months.
                    if (!isExpired(test) && test.Result)
                    {
                        builder.OpenElement(105, "button");
                        builder.AddAttribute(106, "onclick", EventCallback.Factory.Create(this, () => FitTestCardClicked(test.PersonId)));
                        builder.AddAttribute(107, "class", "exo-700 pl-3 btn btn-edit");
                        builder.AddMarkupContent(108, "<i class=\"fas fa-id-card\"></i>");
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(109, "\n\n");
            // Inline style block rendered after the table, for the download buttons and the select
            // cursor.
            builder.AddMarkupContent(110, "<style>\n    .btn-download {\n    color: #52575C;\n    background-color: #FFF;\n    }\n\n    select:hover {\n    cursor: pointer;\n    }\n</style>");
        }

        /// <summary>
        /// Emits a label inside its own region, so callers can place it at any single sequence
        /// number; the trailing newline is markup inside that same region.
        /// </summary>
        private static void AddLabel(RenderTreeBuilder builder, int sequence, string cssClass, string forId, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "label");
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, "for", forId);
            builder.AddContent(3, text);
            builder.CloseElement();
            builder.AddMarkupContent(4, "\n");
            builder.CloseRegion();
        }

        /// <summary>
        /// A null value leaves out the value attribute entirely, and selected adds a bare attribute
        /// that makes that option the default.
        /// </summary>
        private static void AddOption(RenderTreeBuilder builder, int sequence, string? value, string text, bool selected = false)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "option");
            if (value != null)
            {
                builder.AddAttribute(1, "value", value);
            }
            if (selected)
            {
                builder.AddAttribute(2, "selected");
            }
            builder.AddContent(3, text);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Wraps a labelled date input in a dropdown item. The input's raw string, which is empty
        /// when the input is cleared, is passed to onChange.
        /// </summary>
        private void AddDateInput(RenderTreeBuilder builder, int sequence, string id, string text, Action<string> onChange)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "label");
            builder.AddAttribute(1, "class", "dropdown-item");
            AddLabel(builder, 2, "text-melnelix-grey exo-400 font-size-13", id, text);
            builder.OpenElement(3, "input");
            builder.AddAttribute(4, "type", "date");
            builder.AddAttribute(5, "class", "form-control radius-8");
            builder.AddAttribute(6, "id", id);
            builder.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => onChange((string)e.Value)));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds one menu entry as a button-typed input whose value is the visible text. Clicking
        /// it awaits onClick through an EventCallback, so the component re-renders when the task
        /// ends.
        /// </summary>
        private void AddMoreMenuItem(RenderTreeBuilder builder, int sequence, string iconClass, string id, string text, Func<Task> onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "label");
            builder.AddAttribute(1, "class", "dropdown-item");
            builder.AddMarkupContent(2, $"<i class=\"{iconClass}\"></i>\n");
            builder.OpenElement(3, "input");
            builder.AddAttribute(4, "type", "button");
            builder.AddAttribute(5, "class", "btn-melnelix-text-black fill-width");
            builder.AddAttribute(6, "id", id);
            builder.AddAttribute(7, "value", text);
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create(this, onClick));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Header cell with a clickable sort icon. onSort is wrapped in an EventCallback, so the
        /// component re-renders after the handler swaps TableData and the icons.
        /// </summary>
        private void AddSortHeader(RenderTreeBuilder builder, int sequence, string iconClass, Action onSort, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "th");
            builder.AddAttribute(1, "class", "exo-600");
            builder.OpenElement(2, "i");
            builder.AddAttribute(3, "class", iconClass);
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create(this, onSort));
            builder.CloseElement();
            builder.AddContent(5, " ");
            builder.AddContent(6, text);
            builder.CloseElement();
            builder.AddMarkupContent(7, "\n");
            builder.CloseRegion();
        }

        /// <summary>
        /// Result cell holding a coloured badge with the localized PASS or FAIL text.
        /// </summary>
        private static void AddResultBadge(RenderTreeBuilder builder, int sequence, string badgeClass, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "td");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", badgeClass);
            builder.OpenElement(3, "span");
            builder.AddAttribute(4, "class", "exo-500");
            builder.AddContent(5, text);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        //Check if fit test is expired aka greater than 12 months
        private bool isExpired(FitTestData fitTest)
        {
            try
            {
                // A test counts as expired once 12 months from its date have passed: a test taken
                // 13 months ago is expired, and one taken 11 months ago is not. A null TestDate
                // makes the comparison false, so that test is treated as current.
                if (fitTest.TestDate?.AddMonths(12) < DateTimeOffset.Now)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Any failure is logged at debug level and treated as not expired.
                logger.Debug(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Shows the fit test card for one person, built from that person's passing tests.
        /// </summary>
        private async Task FitTestCardClicked(int id)
        {
            try
            {
                ModalOptions options = new ModalOptions()
                {
                    Position = ModalPosition.Middle,
                    Class = "custom-modal-ft-card"
                };

                List<FitTestReportModel> fitTests = new List<FitTestReportModel>();

                ManagePersonModel person;

                try
                {
                    person = await ApiClient.Person_GetAsync(id);
                    // A test passes when its overall fit factor reaches the respirator's pass
                    // level, the same rule the table rows use.
                    var passingFitTests = (await ApiClient.FitTest_ListForUserAsync(id)).Where(ft => ft.OverallFitFactor >= ft.RespiratorFitFactorPassLevel);

                    // Groups by respirator model so that only one test per model is kept, the one
                    // with the latest due date.
                    var grouped = passingFitTests.GroupBy(x => x.RespiratorModel);

                    List<FitTestReportModel> latestPerModel = new List<FitTestReportModel>();
                    foreach (var g in grouped)
                    {
                        FitTestReportModel? val = g.MaxBy(t => t.DueDate);
                        if (val is not null)
                        {
                            latestPerModel.Add(val);
                        }
                    }

                    // Drops models whose latest due date has already passed and keeps at most
                    // five. Example: if model A's tests are due last month and in six months, the
                    // six-month test is kept; model B, whose only test was due last week, is
                    // dropped.
                    fitTests = latestPerModel.Where(ft => ft.DueDate > DateTimeOffset.Now).Take(5).ToList();
                }
                catch (Exception ex)
                {
                    // Any API failure ends the method without opening the card.
                    logger.Debug(ex.Message);
                    return;
                }



                var parameters = new ModalParameters();

                parameters.Add("person", person);
                parameters.Add("FitTests", fitTests);

                // The parameter names must match the card component's parameters. Awaiting Result
                // holds the method until the card closes.
                var modal = await Modal.Show<FitTestCard>("", parameters, options).Result;


            }
            catch (Exception e)
            {
                // Failures from showing the modal are only written to the console.
                Console.WriteLine(e.Message);
            }
        }
        //Set icons as persistent throughout the table

        //default icon
        private string NameSortIcon = "fa fa-sort ml-1 hover-pointer";
        private string DateSortIcon = "fa fa-sort ml-1 hover-pointer";
        private string EmployeeIdSortIcon = "fa fa-sort ml-1 hover-pointer";
        private string CompanySortIcon = "fa fa-sort ml-1 hover-pointer";
        private string ResultSortIcon = "fa fa-sort ml-1 hover-pointer";

        /// <summary>
        /// Puts each column whose flag is true back to the neutral sort icon. Each sort handler
        /// passes false for its own column, so only the active column keeps its up or down arrow.
        /// </summary>
        public void ResetSortIcons(bool nameIcon = true, bool dateIcon = true, bool employeeIdIcon = true, bool companyIcon = true, bool resultIcon = true)
        {
            if (nameIcon) NameSortIcon = "fa fa-sort ml-1 hover-pointer";
            if (dateIcon) DateSortIcon = "fa fa-sort ml-1 hover-pointer";
            if (employeeIdIcon) EmployeeIdSortIcon = "fa fa-sort ml-1 hover-pointer";
            if (companyIcon) CompanySortIcon = "fa fa-sort ml-1 hover-pointer";
            if (resultIcon) ResultSortIcon = "fa fa-sort ml-1 hover-pointer";
        }

        /// <summary>
        /// Each column keeps its own direction flag, so directions are independent. Example: sort
        /// by Name (ascending), then by Date, then by Name again, and Name comes out descending.
        /// </summary>
        private bool NameAscending = false;
        /// <summary>
        /// The first click sorts ascending and shows the up arrow; the next click on the same
        /// column sorts descending. The sort applies to the current filtered view, and a later
        /// RefreshTableData rebuilds TableData from AllTableData in load order.
        /// </summary>
        private void SortByName()
        {
            if (!NameAscending)
            {
                TableData = TableData.OrderBy(td => td.Name);
                NameSortIcon = "fa fa-sort-up ml-1 hover-pointer";
                NameAscending = true;
            }
            else
            {
                TableData = TableData.OrderByDescending(td => td.Name);
                NameSortIcon = "fa fa-sort-down ml-1 hover-pointer";
                NameAscending = false;
            }
            ResetSortIcons(false, true, true, true, true);
        }

        private bool DateAscending = false;
        private void SortByTestDate()
        {
            if (!DateAscending)
            {
                // In ascending order, rows with a null TestDate sort before all dated rows.
                TableData = TableData.OrderBy(td => td.TestDate);
                DateSortIcon = "fa fa-sort-up ml-1 hover-pointer";
                DateAscending = true;
            }
            else
            {
                TableData = TableData.OrderByDescending(td => td.TestDate);
                DateSortIcon = "fa fa-sort-down ml-1 hover-pointer";
                DateAscending = false;
            }
            ResetSortIcons(true, false, true, true, true);
        }

        private bool ResultAscending = false;
        private void SortByResult()
        {
            if (!ResultAscending)
            {
                // False orders before true, so ascending puts failing rows first.
                TableData = TableData.OrderBy(td => td.Result);
                ResultSortIcon = "fa fa-sort-up ml-1 hover-pointer";
                ResultAscending = true;
            }
            else
            {
                TableData = TableData.OrderByDescending(td => td.Result);
                ResultSortIcon = "fa fa-sort-down ml-1 hover-pointer";
                ResultAscending = false;
            }
            ResetSortIcons(true, true, true, true, false);
        }

        private bool CompanyAscending = false;
        private void SortByCompany()
        {
            if (!CompanyAscending)
            {
                TableData = TableData.OrderBy(td => td.Company);
                CompanySortIcon = "fa fa-sort-up ml-1 hover-pointer";
                CompanyAscending = true;
            }
            else
            {
                TableData = TableData.OrderByDescending(td => td.Company);
                CompanySortIcon = "fa fa-sort-down ml-1 hover-pointer";
                CompanyAscending = false;
            }
            ResetSortIcons(true, true, true, false, true);
        }

        private bool EmployeeIdAscending = false;
        private void SortByEmployeeId()
        {
            if (!EmployeeIdAscending)
            {
                // Employee IDs are compared as strings, so "10" sorts before "9".
                TableData = TableData.OrderBy(td => td.EmployeeID);
                EmployeeIdSortIcon = "fa fa-sort-up ml-1 hover-pointer";
                EmployeeIdAscending = true;
            }
            else
            {
                TableData = TableData.OrderByDescending(td => td.EmployeeID);
                EmployeeIdSortIcon = "fa fa-sort-down ml-1 hover-pointer";
                EmployeeIdAscending = false;
            }
            ResetSortIcons(true, true, false, true, true);
        }

        /// <summary>
        /// Visibility flags for the two dropdowns, read in BuildRenderTree. The toggles below flip
        /// them on click, and the hide methods clear them on mouseleave.
        /// </summary>
        private bool ShowDropdownMore = false;
        private bool ShowDatesDropdown = false;

        private void ToggleMoreDropdown()
        {
            ShowDropdownMore = !ShowDropdownMore;
        }

        private void HideMoreDropdown()
        {
            ShowDropdownMore = false;
        }

        private void ToggleDatesDropdown()
        {
            ShowDatesDropdown = !ShowDatesDropdown;
        }

        private void HideDatesDropdown()
        {
            ShowDatesDropdown = false;
        }

        /// <summary>
        /// Keeps the text before the first space of the culture's date-time string, which is the
        /// date part; a bound that is not set shows the underscore placeholder.
        /// </summary>
        protected string DateRangeDisplay(DateTime? StartDate, DateTime? EndDate)
        {
            string start = StartDate?.ToString().Split(' ')?[0] ?? "__/__/___";
            string end = EndDate?.ToString().Split(' ')?[0] ?? "__/__/___";

            return start + " - " + end;
        }

        /// <summary>
        /// A date input reports its value as yyyy-MM-dd, which parses to midnight of that day. An
        /// empty string, sent when the input is cleared, removes the bound. The filters are then
        /// reapplied.
        /// </summary>
        private void ChangeStartDate(string datestring)
        {
            if (!string.IsNullOrEmpty(datestring))
            {
                startdate = DateTime.Parse(datestring);
            }
            else
            {
                startdate = null;
            }
            RefreshTableData();

        }

        /// <summary>
        /// Same as ChangeStartDate, but for the upper bound.
        /// </summary>
        private void ChangeEndDate(string datestring)
        {
            if (!string.IsNullOrEmpty(datestring))
            {
                enddate = DateTime.Parse(datestring);
            }
            else
            {
                enddate = null;
            }
            RefreshTableData();

        }

        /// <summary>
        /// A null SearchString skips the search step. An empty string still runs it and matches any
        /// row with at least one non-null searched field.
        /// </summary>
        private void UpdateSearchString(string newValue)
        {
            SearchString = newValue;
            RefreshTableData();
        }

        /// <summary>
        /// Maps the select's value: "1" keeps passes, "2" keeps fails, and "0" or anything else
        /// clears the filter.
        /// </summary>
        private void UpdateStatus(string newValue)
        {
            if (newValue == "1")
            {
                FilterStatus = true;
            }
            else if (newValue == "2")
            {
                FilterStatus = false;
            }
            else
            {
                FilterStatus = null;
            }

            RefreshTableData();
        }

        /// <summary>
        /// Loads the integration status first (web only), so the sync column and the report modal
        /// can use it, then fills AllTableData and TableData from the import list or from the API.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            base.OnInitialized();

            if (AppState.IsWeb)
            {
                OrgIntegrationInfo = await ApiClient.Integration_GetIntegrationsAsync();
            }

            // The import list is used only when it has items and isImporting is set; otherwise the
            // rows come from the API, even if an import list was passed.
            if (AllTableData_Import != null && AllTableData_Import.Count > 0 && isImporting)
            {
                FitTestData temp = null;
                List<FitTestData> imported_fts = new List<FitTestData>();
                foreach (FitTestReportModel item in AllTableData_Import)
                {
                    // Mirrors the row mapping in GetTableData. The exam date is converted to local
                    // time so the date filters compare local days. Result is true when the overall
                    // fit factor is at least the pass level: with a level of 100, a factor of 150
                    // passes and 80 fails.
                    temp = new FitTestData()
                    {
                        id = item.Id,
                        Name = $"{item.PersonFirstName} {item.PersonLastName}",
                        EmployeeID = item.PersonIdNumber?.ToString() ?? "",
                        Company = item.CompanyName,
                        TestDate = item.ExamDate.ToLocalTime(),
                        Result = item.OverallFitFactor >= item.RespiratorFitFactorPassLevel,
                        PersonId = item.PersonId,
                        ExternalId = item.ExternalId,
                        IsSynced = item.IsSynced,
                        CanBeSynced = item.CanBeSynced
                    };
                    imported_fts.Add(temp);
                }
                AllTableData = imported_fts.ToArray();
                TableData = AllTableData;
            }
            else
            {
                AllTableData = (await GetTableData()).ToArray();
                TableData = AllTableData;
            }

            // Requests a re-render now that the rows are set.
            StateHasChanged();

        }

        /// <summary>
        /// Reads the signature settings, fetches the full report for that id with them, and shows
        /// it in a large report modal.
        /// </summary>
        protected async Task OpenFitTest(int fitTestId)
        {
            try
            {
                showOperatorSignature = await AppState.getOperatorSignatureSetting();
                showEmployeeSignature = await AppState.getEmployeeSignatureSetting();

                var fitTest = await ApiClient.FitTest_GetReportWithOrgInfoAsync(fitTestId, showEmployeeSignature, showOperatorSignature);

                var parameters = new ModalParameters();
                parameters.Add("fitTestReport", fitTest);

                // Only the first integration's key is passed, parsed as an IntegrationType. A key
                // that is not a member name throws; the catch below logs it, and no modal opens.
                if (OrgIntegrationInfo?.Integrations.Any() == true)
                {
                    parameters.Add("Integration", Enum.Parse<IntegrationType>(OrgIntegrationInfo.Integrations.First().Key));
                }

                // With no close button and with background clicks not cancelling, the modal closes
                // only through its own controls.
                var options = new ModalOptions()
                {
                    HideCloseButton = true,
                    DisableBackgroundCancel = true,
                    Size = ModalSize.Large,
                    Position = ModalPosition.TopCenter
                };

                await Modal.Show<FitTestReportModal>("", parameters, options).Result;
            }
            catch (Exception e)
            {
                //Catch any exception and log it
                logger.Error(e.Message);
            }
        }

        /// <summary>
        /// Lists all fit tests from the API and converts each report into a table row, using the
        /// same mapping as the import path.
        /// </summary>
        protected async Task<IEnumerable<FitTestData>> GetTableData()
        {
            // User info is loaded before the list call if it is not already loaded.
            await AppState.GetUserInfoIfNull();

            var fitTests = await ApiClient.FitTest_ListAsync();

            List<FitTestData> results = new();
            foreach (var item in fitTests)
            {
                FitTestData tableRow = new FitTestData()
                {
                    id = item.Id,
                    Name = $"{item.PersonFirstName} {item.PersonLastName}",
                    EmployeeID = item.PersonIdNumber?.ToString() ?? "",
                    Company = item.CompanyName,
                    TestDate = item.ExamDate.ToLocalTime(),
                    Result = item.OverallFitFactor >= item.RespiratorFitFactorPassLevel,
                    PersonId = item.PersonId,
                    ExternalId = item.ExternalId,
                    IsSynced = item.IsSynced,
                    CanBeSynced = item.CanBeSynced
                };
                results.Add(tableRow);
            }
            return results;
        }

        /// <summary>
        /// Rebuilds the view from the full set each time, applying search, then status, then the
        /// date range. Each step materializes with ToArray, so the result is a fixed snapshot and
        /// any earlier sort order is dropped.
        /// </summary>
        private void RefreshTableData()
        {
            TableData = AllTableData;

            if (SearchString != null)
            {
                // Case-insensitive substring match on name, employee ID or company; a row is kept
                // if any one of the three contains the text.
                TableData = TableData.Where<FitTestData>(td => (td.Name != null && td.Name.ToLower().Contains(SearchString.ToLower())) || (td.EmployeeID != null && td.EmployeeID.ToLower().Contains(SearchString.ToLower())) || (td.Company != null && td.Company.ToLower().Contains(SearchString.ToLower()))).ToArray();
            }
            if (FilterStatus != null)
            {
                // Compares each row's bool with the nullable filter, which is known to be non-null
                // here.
                TableData = TableData.Where<FitTestData>(td => td.Result == FilterStatus).ToArray();
            }
            // Both date bounds are inclusive and compare against the local test date. A date
            // picked in the input parses to midnight, so the end bound covers the whole of that
            // day: with an end date of 2024-05-10 a test at 09:00 that day falls inside the range.
            if (startdate != null && enddate != null)
            {
                //Get rows that are between BOTH dates (inclusive)
                TableData = TableData.Where<FitTestData>(td => td.TestDate >= startdate && td.TestDate < enddate?.AddDays(1)).ToArray();
            }
            if (enddate != null && startdate == null)
            {
                //Get rows that are before the end date (inclusive)
                TableData = TableData.Where<FitTestData>(td => td.TestDate < enddate?.AddDays(1)).ToArray();
            }
            if (startdate != null && enddate == null)
            {
                //Get rows that are after start date (inclusive)
                TableData = TableData.Where<FitTestData>(td => td.TestDate >= startdate).ToArray();
            }
        }

        /// <summary>
        /// Returns true only when all of these hold: the filtered view is empty, the full list is
        /// not, the search text is null or empty, the status filter is null, and both date bounds
        /// are null.
        /// </summary>
        private bool ShowAllTableData()
        {
            // Example: a search that matches nothing leaves TableData empty but SearchString
            // non-empty, so this returns false and the table stays empty.
            if (TableData.Count() == 0 && AllTableData.Count() != 0)
            {
                if (SearchString == "" || SearchString == null)
                {
                    if (startdate == null && enddate == null && FilterStatus == null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private async Task TestDirectPrintMultiple()
        {
            showOperatorSignature = await AppState.getOperatorSignatureSetting();
            showEmployeeSignature = await AppState.getEmployeeSignatureSetting();

            List<FitTestReportModel> fitTests = new();
            foreach (FitTestData ft in TableData)
            {
                var report = await ApiClient.FitTest_GetReportWithOrgInfoAsync(ft.id, showEmployeeSignature, showOperatorSignature);
                fitTests.Add(report);

            }

            await AppState.PrintFitTestDirectly(fitTests.GetRange(0, Math.Min(5, fitTests.Count)));

        }

        /// <summary>
        /// Builds one PDF from every row in the current view and hands it to the browser or to the
        /// OS viewer.
        /// </summary>
        private async Task DownloadMultipleFittestsPdf(bool combinedReports)
        {
            // An empty view shows an error modal and stops. That modal is not awaited, so the
            // method returns right away.
            if (TableData.Count() == 0)
            {

                ModalParameters parameters1 = new ModalParameters();
                parameters1.Add("Title", (string)SharedLoc["Error"]);
                parameters1.Add("Body", (string)Loc["EmptyTableErrorMessage"]);
                parameters1.Add("CloseButtonText", (string)SharedLoc["Done"]);

                var options1 = new ModalOptions()
                {
                    HideCloseButton = true,
                    Position = ModalPosition.Middle
                };

                Modal.Show<ErrorModal>("", parameters1, options1);
                return;
            }

            var options = new ModalOptions()
            {
                HideCloseButton = true,
                Position = ModalPosition.Middle
            };
            // Awaiting Result waits until the downloading modal closes before any report is
            // fetched.
            await Modal.Show<DownloadingPdfsModal>("", options).Result;

            showOperatorSignature = await AppState.getOperatorSignatureSetting();
            showEmployeeSignature = await AppState.getEmployeeSignatureSetting();

            FileResponse response;
            if (combinedReports)
            {
                List<CombinedPdfModel> combinedModels = new();
                // Fetches in sequence: for each row, the report, the person and that person's
                // five-test list. So 10 rows cost 30 API calls before the PDF call.
                foreach (FitTestData ft in TableData)
                {
                    var fittestreport = await ApiClient.FitTest_GetReportWithOrgInfoAsync(ft.id, showEmployeeSignature, showOperatorSignature);
                    var person = await ApiClient.Person_GetAsync(fittestreport.PersonId);
                    var fittests = await ApiClient.FitTest_ListFiveForUserAsync(fittestreport.PersonId);

                    CombinedPdfModel model = new CombinedPdfModel()
                    {
                        FitTest = fittestreport,
                        FitTests = fittests,
                        Person = person
                    };

                    combinedModels.Add(model);
                }
                response = await ApiClient.Pdf_MultipleFitTestCombinedPdfAsync(combinedModels);
            }
            else
            {
                List<FitTestReportModel> fitTests = new();
                // One report request per row, in TableData order.
                foreach (FitTestData ft in TableData)
                {
                    var fittest = await ApiClient.FitTest_GetReportWithOrgInfoAsync(ft.id, showEmployeeSignature, showOperatorSignature);
                    fitTests.Add(fittest);
                }

                response = await ApiClient.Pdf_MultipleFitTestReportsAsync(fitTests);
            }

            if (response != null)
            {
                // Both modes use the same file name.
                string filename = $"FitTestReport_combined.pdf";
                var fileStream = new DotNetStreamReference(response.Stream);
                if (AppState.EnvironmentType == EnvironmentType.BlazorWeb)
                {
                    // Passes the stream to the page's openPdf JavaScript function through a stream
                    // reference.
                    await JSRuntime.InvokeVoidAsync("openPdf", fileStream, filename);
                }
                else if (AppState.EnvironmentType == EnvironmentType.BlazorNative)
                {
                    // Open PDF in OS-native viewer
                    // Write PDF to temp folder
                    var pdfFilePath = AppState.DownloadToTempFolder(fileStream, filename);
                    // The code waits for the view-report modal to close before opening the file.
                    var options2 = new ModalOptions()
                    {
                        HideCloseButton = true,
                        Position = ModalPosition.Middle
                    };
                    await Modal.Show<ViewReportModal>("", options2).Result;

                    // Can hang with System.Diagnostics.Process.Start
                    // https://github.com/dotnet/runtime/issues/77809
                    OpenWithDefaultProgram(pdfFilePath);
                }
            }
            else
            {
                // A null response is logged and written to the console; nothing is shown to the
                // user.
                logger.Error("File doesn't exist for some reason");
                Console.WriteLine("File doesn't exist for some reason");
            }
        }


        /// <summary>
        /// Starts explorer with the path as its argument. The using disposes only this Process
        /// object when the method ends; the started program keeps running.
        /// </summary>
        public static void OpenWithDefaultProgram(string path)
        {
            using Process fileopener = new Process();
            fileopener.StartInfo.FileName = "explorer";
            fileopener.StartInfo.Arguments = path;
            fileopener.Start();
        }

        /// <summary>
        /// Gathers the same per-row data as the combined download, with the same three requests per
        /// row, and passes the list to the email modal. There is no empty check here, so an empty
        /// view passes an empty list.
        /// </summary>
        protected async Task EmailCombinedPdfsClicked()
        {
            List<CombinedPdfModel> combinedModels = new();

            showOperatorSignature = await AppState.getOperatorSignatureSetting();
            showEmployeeSignature = await AppState.getEmployeeSignatureSetting();

            foreach (FitTestData ft in TableData)
            {
                var fittestreport = await ApiClient.FitTest_GetReportWithOrgInfoAsync(ft.id, showEmployeeSignature, showOperatorSignature);
                var person = await ApiClient.Person_GetAsync(fittestreport.PersonId);
                var fittests = await ApiClient.FitTest_ListFiveForUserAsync(fittestreport.PersonId);

                CombinedPdfModel model = new CombinedPdfModel()
                {
                    FitTest = fittestreport,
                    FitTests = fittests,
                    Person = person
                };

                combinedModels.Add(model);
            }

            ModalOptions modaloptions = new ModalOptions()
            {
                Position = ModalPosition.Middle,
                Class = "custom-modal-ft-card"
            };
            var parameters = new ModalParameters();
            // The key "models" must match the email modal's parameter name.
            parameters.Add("models", combinedModels);
            var modal = await Modal.Show<EmailCombinedPdfs>("", parameters, modaloptions).Result;
        }
    }
}
