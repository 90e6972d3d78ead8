/*
 * Renders a searchable, sortable, paged table of validation check records, turns each record's
 * device id into a serial number from a separate device list, and exports the current view as CSV.
 * The parent passes in the full record and device lists. The component keeps its own filtered and
 * ordered copy in TableData: search input rebuilds it from the full list, and the column sort
 * handlers replace it with a reordered list. Rendering reads TableData, cuts out the current page
 * and leaves page navigation to a PaginationTable child, which reports page changes back through a
 * callback. The rows-per-page choice is kept in browser local storage so it survives reloads, and
 * clicking a row raises a callback with that record's id.
 */
using Api.Client;
using Blazored.LocalStorage;
using BlazorSharedUI.Shared;
using Blazored.Modal.Services;
using Blazored.Modal;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Text;


namespace BlazorSharedUI.Components
{
    [Authorize]
    public class ValidationTable : ComponentBase
    {
        [Inject] private ILocalStorageService localStorage { get; set; }
        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        [Inject] private IAppState AppState { get; set; }
        [Inject] private NavigationManager Nav { get; set; }
        [Inject] private IStringLocalizer<ValidationTable> Loc { get; set; }
        [CascadingParameter] public IModalService Modal { get; set; }
        /// <summary>
        /// Full, unfiltered record list from the parent. RefreshTableData and the render fallback
        /// copy it into TableData, and its order is the order rows appear in before any sort.
        /// </summary>
        [Parameter] public List<ValidationCheckModel> AllTableData { get; set; }
        /// <summary>
        /// Used both to map device ids to serial numbers for display and CSV, and to find devices
        /// whose serial numbers match the search text.
        /// </summary>
        [Parameter] public List<ManageDeviceModel> AllDevices { get; set; }
        /// <summary>
        /// Raised with the record's Id when a row is clicked. Rows get this handler even while
        /// importing; only the pointer style is dropped.
        /// </summary>
        [Parameter] public EventCallback<int> OnValidationDetailsClicked { get; set; }
        /// <summary>
        /// When true, the More dropdown with the CSV download is not rendered and rows lose the
        /// pointer cursor class.
        /// </summary>
        [Parameter] public bool isImporting { get; set; } = false;
        /// <summary>
        /// A non-blank value becomes the search text on every parameter update, and it is shown as
        /// the search box placeholder while it is still the active search.
        /// </summary>
        [Parameter] public string? InitialFilter { get; set; }
        /// <summary>
        /// Rows per page. The default of 10 is replaced in OnInitializedAsync by the stored value.
        /// </summary>
        private int validationsPerPage { get; set; } = 10;
        /// <summary>
        /// One-based page index. It is reset to 1 whenever the search text or page size changes.
        /// </summary>
        private int CurPage = 1;
        /// <summary>
        /// Current filtered and sorted view. While it is null, rendering falls back to
        /// AllTableData.
        /// </summary>
        private List<ValidationCheckModel> TableData { get; set; }
        /// <summary>
        /// Null until the user types or InitialFilter is applied; while it is null,
        /// RefreshTableData skips filtering.
        /// </summary>
        private string SearchString { get; set; }
        /// <summary>
        /// Font Awesome class for each header. Only the most recently sorted column shows an up or
        /// down arrow; the rest are reset to the neutral icon.
        /// </summary>
        private String DeviceSortIcon = SortIconDefault;
        private String DateSortIcon = SortIconDefault;
        private String N95SortIcon = SortIconDefault;
        private String ResultSortIcon = SortIconDefault;
        private bool ShowDropdownMore = false;
        private static string SortIconDefault = "fa fa-sort";
        private static string SortIconUp = "fa fa-sort-up";
        private static string SortIconDown = "fa fa-sort-down";
        /// <summary>
        /// False means the next click on that header sorts ascending. These flags are not cleared
        /// when another column is sorted, so each column keeps its own alternation.
        /// </summary>
        private bool DeviceAscending = false;
        private bool DateAscending = false;
        private bool N95Ascending = false;
        private bool ResultAscending = false;

        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diff can match elements between renders.
        /// Rows in the loop reuse the same numbers, and any added element needs a number that is
        /// unique and in order with its neighbours.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Search and "More" dropdown row
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-8");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "form-row d-flex align-items-end");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "details form-group col-6");
            builder.OpenElement(8, "label");
            builder.AddAttribute(9, "class", "text-melnelix-grey");
            builder.AddAttribute(10, "for", "inputSearch");
            builder.AddContent(11, Loc["ValidationSearch"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(12, "\r\n                ");
            builder.OpenElement(13, "input");
            builder.AddAttribute(14, "type", "text");
            builder.AddAttribute(15, "class", "form-control radius-8");
            builder.AddAttribute(16, "id", "inputSearch");
            builder.AddAttribute(17, "placeholder", GetSearchStringPlaceholer());
            // Fires on every keystroke, so filtering reruns for each character typed rather than
            // when the box loses focus.
            builder.AddAttribute(18, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => UpdateSearchString((string)e.Value)));
            builder.CloseElement();
            builder.CloseElement();

            if (!isImporting)
            {
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "form-group col-3");
                // Moving the pointer out of this wrapper closes the menu; the button below toggles
                // it open and shut.
                builder.AddAttribute(21, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, HideMoreDropdown));
                builder.AddMarkupContent(22, "<label class=\"text-melnelix-grey\" for=\"inputStatus\"></label>\r\n                    ");
                builder.OpenElement(23, "button");
                builder.AddAttribute(24, "class", "dropdown-toggle form-control radius-8");
                builder.AddAttribute(25, "type", "button");
                builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleMoreDropdown));
                builder.AddContent(27, SharedLoc["More"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(28, "\r\n                    ");
                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "dropdown-menu mt-n1");
                // Visibility is switched through the inline display style, so the menu element
                // stays in the tree either way.
                builder.AddAttribute(31, "style", "display: " + (ShowDropdownMore ? "block" : "none"));
                builder.OpenElement(32, "label");
                builder.AddAttribute(33, "class", "dropdown-item");
                builder.AddMarkupContent(34, "<i class=\"fa fa-cloud-download-alt\"></i>\r\n                            ");
                builder.OpenElement(35, "input");
                builder.AddAttribute(36, "type", "button");
                builder.AddAttribute(37, "class", "btn-melnelix-text-black fill-width");
                builder.AddAttribute(38, "value", SharedLoc["Download CSV"].Value);
                // Exports every row of the current filtered and sorted view, not only the visible
                // page.
                builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Download));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // These close the form row, column and outer row divs opened at the top, whether or
            // not the dropdown block was emitted.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(40, "\r\n");

            // Table card
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "w-100 card radius-8 shadow");
            builder.AddAttribute(43, "style", "min-height: 10rem;");
            builder.OpenElement(44, "table");
            builder.AddAttribute(45, "id", "datatable");
            builder.AddAttribute(46, "position", "sticky");
            builder.AddAttribute(47, "class", "table radius-8 ");
            builder.AddAttribute(48, "style", "width:100%");

            // Header row
            builder.OpenElement(49, "thead");
            builder.AddAttribute(50, "class", "bg-gray-light");
            builder.OpenElement(51, "tr");

            builder.OpenElement(52, "th");
            builder.AddAttribute(53, "class", "exo-600 hover-pointer");
            // Header clicks run the sort handlers. Because the callback targets this component,
            // Blazor re-renders after each one, so the sort methods need not call StateHasChanged.
            builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SortByDevice));
            builder.OpenElement(55, "i");
            builder.AddAttribute(56, "class", DeviceSortIcon + " ml-1");
            builder.CloseElement();
            builder.AddContent(57, " ");
            builder.AddContent(58, SharedLoc["Device Serial No."].Value);
            builder.CloseElement();
            builder.AddMarkupContent(59, "\r\n                ");

            builder.OpenElement(60, "th");
            builder.AddAttribute(61, "class", "exo-600 hover-pointer");
            builder.AddAttribute(62, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SortByDate));
            builder.OpenElement(63, "i");
            builder.AddAttribute(64, "class", DateSortIcon + " ml-1");
            builder.CloseElement();
            builder.AddContent(65, " ");
            builder.AddContent(66, SharedLoc["Date"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(67, "\r\n                ");

            builder.OpenElement(68, "th");
            builder.AddAttribute(69, "class", "exo-600 hover-pointer");
            builder.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SortByN95));
            builder.OpenElement(71, "i");
            builder.AddAttribute(72, "class", N95SortIcon + " ml-1");
            builder.CloseElement();
            builder.AddContent(73, " ");
            builder.AddContent(74, SharedLoc["N95"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(75, "\r\n                ");

            builder.OpenElement(76, "th");
            builder.AddAttribute(77, "class", "exo-600 hover-pointer");
            builder.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SortByResult));
            builder.OpenElement(79, "i");
            builder.AddAttribute(80, "class", ResultSortIcon + " ml-1");
            builder.CloseElement();
            builder.AddContent(81, " ");
            builder.AddContent(82, SharedLoc["Result"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(83, "\r\n                ");

            // Rows per page selector
            builder.OpenElement(84, "th");
            builder.AddAttribute(85, "class", "exo-600");
            builder.OpenElement(86, "select");
            builder.AddAttribute(87, "id", "rowsPerPage");
            builder.AddAttribute(88, "class", "form-control radius-8 hover-pointer mt-1");
            builder.AddAttribute(89, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => UpdateValidationsPerPage((string)e.Value)));
            // The current size is always the first, selected option, followed by the standard
            // sizes other than itself. For a size of 20 the list reads 20, 10, 50, 100; a stored
            // size such as 25 would come first, followed by all four.
            builder.OpenElement(90, "option");
            builder.AddAttribute(91, "value", validationsPerPage);
            builder.AddAttribute(92, "selected");
            builder.AddContent(93, validationsPerPage);
            builder.CloseElement();
            if (validationsPerPage != 10)
            {
                builder.OpenElement(94, "option");
                builder.AddAttribute(95, "value", "10");
                builder.AddContent(96, " 10");
                builder.CloseElement();
            }
            if (validationsPerPage != 20)
            {
                builder.OpenElement(97, "option");
                builder.AddAttribute(98, "value", "20");
                builder.AddContent(99, " 20");
                builder.CloseElement();
            }
            if (validationsPerPage != 50)
            {
                builder.OpenElement(100, "option");
                builder.AddAttribute(101, "value", "50");
                builder.AddContent(102, " 50");
                builder.CloseElement();
            }
            if (validationsPerPage != 100)
            {
                builder.OpenElement(103, "option");
                builder.AddAttribute(104, "value", "100");
                builder.AddContent(105, " 100");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(106, "\r\n        ");

            // Body rows
            builder.OpenElement(107, "tbody");
            // Refills the view from the full list when nothing has been built yet, or when the
            // view is empty with no search text behind it, for example after the view was taken
            // from an empty list and the parent has since passed a non-empty one.
            if (TableData == null || ShowAllTableData())
            {
                TableData = AllTableData;
            }
            if (TableData != null)
            {
                IEnumerable<ValidationCheckModel> pageRows = TableData;
                // The view is only sliced when it holds at least one full page. With 25 rows, 10
                // per page and CurPage 3, it skips 20 and takes the last 5, while a view of 8 rows
                // is shown whole whatever CurPage says.
                if (TableData.Count >= validationsPerPage)
                {
                    pageRows = TableData.Skip((CurPage - 1) * validationsPerPage).Take(validationsPerPage);
                }

                foreach (var vc in pageRows)
                {
                    builder.OpenElement(108, "tr");
                    builder.AddAttribute(109, "class", RowStyle(!isImporting));
                    // vc is a new variable on each pass, so each row's closure raises the Id of
                    // its own record.
                    builder.AddAttribute(110, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnValidationDetailsClicked.InvokeAsync(vc.Id)));

                    builder.OpenElement(111, "td");
                    builder.AddAttribute(112, "class", "exo-500");
                    builder.AddContent(113, GetDeviceSerialNumber(vc.DeviceId));
                    builder.CloseElement();
                    builder.AddMarkupContent(114, "\r\n                        ");

                    builder.OpenElement(115, "td");
                    // Converted to local time and formatted as a 12-hour timestamp.
                    // RefreshTableData and GenerateCSV use the same format, so search text matches
                    // what the user sees.
                    builder.AddContent(116, vc.CheckDate.ToLocalTime().ToString("MM/dd/yyyy hh:mm tt"));
                    builder.CloseElement();
                    builder.AddMarkupContent(117, "\r\n                        ");

                    builder.OpenElement(118, "td");
                    builder.AddAttribute(119, "class", "d-flex justify-content-center pr-4");
                    // Compliance shows as a disabled checkbox, checked when compliant, so it
                    // cannot be toggled from the table.
                    if (vc.N95Compliant)
                    {
                        builder.AddMarkupContent(120, "<input class=\"form-check-input\" type=\"checkbox\" value disabled checked>");
                    }
                    else
                    {
                        builder.AddMarkupContent(121, "<input class=\"form-check-input\" type=\"checkbox\" value disabled>");
                    }
                    builder.CloseElement();
                    builder.AddMarkupContent(122, "\r\n                        ");

                    builder.OpenElement(123, "td");
                    if (vc.Pass)
                    {
                        builder.OpenElement(124, "div");
                        builder.AddAttribute(125, "class", "badge-green text-center");
                        builder.OpenElement(126, "span");
                        builder.AddAttribute(127, "class", "exo-500");
                        builder.AddContent(128, SharedLoc["PASS"].Value);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(129, "div");
                        builder.AddAttribute(130, "class", "badge-red text-center");
                        builder.OpenElement(131, "span");
                        builder.AddAttribute(132, "class", "exo-500");
                        builder.AddContent(133, SharedLoc["FAIL"].Value);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    // The trailing empty cell lines each row up with the rows-per-page header
                    // column.
                    builder.AddMarkupContent(134, "\r\n                        <td></td>");
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Pagination
            if (TableData != null && TableData.Count != 0)
            {
                builder.OpenComponent<PaginationTable>(135);
                builder.AddAttribute(136, "itemPerPage", validationsPerPage);
                builder.AddAttribute(137, "TableCount", TableData.Count);
                builder.AddAttribute(138, "OnPageChange", EventCallback.Factory.Create<int>(this, ChangeCurPage));
                builder.AddAttribute(139, "GetCurrentPage", new Func<int>(GetCurrentPage));
                builder.CloseComponent();
            }
            builder.AddMarkupContent(140, "<style></style>");
        }

        /// <summary>
        /// Loads the saved page size; when none is stored, it writes 10 so later loads find a
        /// value.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            int? itemsPerPage = await localStorage.GetItemAsync<int?>("ValidationsPerPage");

            if (itemsPerPage.HasValue)
            {
                validationsPerPage = itemsPerPage.Value;
            }
            else
            {
                validationsPerPage = 10;
                await localStorage.SetItemAsync<int>("ValidationsPerPage", 10);
            }
        }
        /// <summary>
        /// Runs after every parameter update. A non-blank InitialFilter therefore replaces any text
        /// typed since and returns the table to page 1 each time the parent passes parameters
        /// again.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            if (!string.IsNullOrWhiteSpace(InitialFilter))
            {
                UpdateSearchString(InitialFilter);
            }
        }

        /// <summary>
        /// True only when the view is an empty list, the full list has records, and no search text
        /// is set. A null view gives a null count, which does not equal 0, so that case is left to
        /// the caller's null check.
        /// </summary>
        private bool ShowAllTableData()
        {
            if (TableData?.Count() == 0 && AllTableData.Count() != 0)
            {
                if (SearchString == "" || SearchString == null)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns to the first page before filtering, since the old page number may exceed the
        /// page count of the smaller result.
        /// </summary>
        private void UpdateSearchString(string newValue)
        {
            SearchString = newValue;
            CurPage = 1;
            RefreshTableData();
        }

        /// <summary>
        /// Shows the initial filter as placeholder text while it is still the active search,
        /// otherwise the localized search prompt.
        /// </summary>
        private string GetSearchStringPlaceholer()
        {
            if (!string.IsNullOrWhiteSpace(InitialFilter) && InitialFilter == SearchString)
            {
                return InitialFilter;
            }
            return SharedLoc["Search"].Value;
        }
        private void ToggleMoreDropdown()
        {
            ShowDropdownMore = !ShowDropdownMore;
        }

        private void HideMoreDropdown()
        {
            ShowDropdownMore = false;
        }

        /// <summary>
        /// Passed to PaginationTable as a delegate so the child can read the page held here
        /// whenever it needs it.
        /// </summary>
        public int GetCurrentPage()
        {
            return CurPage;
        }

        /// <summary>
        /// Ignores text that is not an integer and the value -1. A valid size returns the table to
        /// page 1 and is saved to local storage for the next load.
        /// </summary>
        private async void UpdateValidationsPerPage(string newItemsPerPage)
        {
            if (int.TryParse(newItemsPerPage, out int newValidationsPerPage) && newValidationsPerPage != -1)
            {
                validationsPerPage = newValidationsPerPage;
                CurPage = 1;
                await localStorage.SetItemAsync<int>("ValidationsPerPage", validationsPerPage);
            }
        }

        private void ChangeCurPage(int curpageNo)
        {
            CurPage = curpageNo;
        }

        /// <summary>
        /// Rebuilds the view from AllTableData, dropping any order the sort methods applied. A
        /// record is kept when its device's serial number contains the search text or its formatted
        /// local date does, both compared in lower case. Typing pm, for example, keeps every
        /// afternoon check plus every record whose device serial contains pm.
        /// </summary>
        public void RefreshTableData()
        {
            TableData = AllTableData;

            if (SearchString != null)
            {
                // Matching is done on device ids because records carry only DeviceId, not the
                // serial number.
                List<int> matchingDeviceIds = new List<int>();
                // Search by the device serial number
                foreach (var device in AllDevices)
                {
                    if (device.SerialNumber.ToLower().Contains(SearchString.ToLower()))
                    {
                        matchingDeviceIds.Add(device.Id);
                    }
                }

                // Filter table data based off device ids or time stamp
                TableData = TableData.Where(td => matchingDeviceIds.Contains(td.DeviceId) ||
                                                  td.CheckDate.ToLocalTime().ToString("MM/dd/yyyy hh:mm tt").ToLower().Contains(SearchString.ToLower()))
                                     .ToList();
            }

            // Asks for a render directly, since this public method can also run outside an event
            // handler, as it does from OnParametersSetAsync.
            StateHasChanged();
        }

        /// <summary>
        /// Linear search for the first device with this id. Returns an empty string when the device
        /// list is empty or has no match, so a record with an unknown device shows a blank serial.
        /// </summary>
        private string GetDeviceSerialNumber(int deviceId)
        {
            string deviceSerialNumber = "";

            if (AllDevices.Count > 0)
            {
                var device = AllDevices.Where(d => d.Id == deviceId)
                                        .FirstOrDefault();
                if (device != null)
                {
                    deviceSerialNumber = device.SerialNumber;
                }
            }

            return deviceSerialNumber;
        }

        /// <summary>
        /// Rows get the pointer cursor class only when clickable, which the caller sets as not
        /// importing.
        /// </summary>
        private string RowStyle(bool isClickable)
        {
            if (isClickable)
            {
                return "hover-pointer";
            }
            return "";
        }

        /// <summary>
        /// Orders by the numeric DeviceId, not by the serial number shown, so serials need not
        /// appear alphabetically. The first click sorts ascending with the up icon, the next
        /// descending with the down icon, and the other headers return to the neutral icon.
        /// </summary>
        public void SortByDevice()
        {
            if (TableData != null)
            {
                if (!DeviceAscending)
                {
                    TableData = TableData.OrderBy(td => td.DeviceId).ToList();
                    DeviceSortIcon = SortIconUp;
                    DeviceAscending = true;
                }
                else
                {
                    TableData = TableData.OrderByDescending(td => td.DeviceId).ToList();
                    DeviceSortIcon = SortIconDown;
                    DeviceAscending = false;
                }
                ResetSortIcons(deviceIcon: false);
            }
        }

        /// <summary>
        /// Orders by the raw CheckDate, so the order is chronological rather than by the text of
        /// the displayed date.
        /// </summary>
        public void SortByDate()
        {
            if (TableData != null)
            {
                if (!DateAscending)
                {
                    TableData = TableData.OrderBy(td => td.CheckDate).ToList();
                    DateSortIcon = SortIconUp;
                    DateAscending = true;
                }
                else
                {
                    TableData = TableData.OrderByDescending(td => td.CheckDate).ToList();
                    DateSortIcon = SortIconDown;
                    DateAscending = false;
                }
                ResetSortIcons(dateIcon: false);
            }
        }

        /// <summary>
        /// Boolean keys sort false before true, so ascending puts non-compliant checks first.
        /// </summary>
        public void SortByN95()
        {
            if (TableData != null)
            {
                if (!N95Ascending)
                {
                    TableData = TableData.OrderBy(td => td.N95Compliant).ToList();
                    N95SortIcon = SortIconUp;
                    N95Ascending = true;
                }
                else
                {
                    TableData = TableData.OrderByDescending(td => td.N95Compliant).ToList();
                    N95SortIcon = SortIconDown;
                    N95Ascending = false;
                }
                ResetSortIcons(n95Icon: false);
            }
        }

        /// <summary>
        /// Ascending lists failed checks before passed ones, since false sorts before true.
        /// </summary>
        public void SortByResult()
        {
            if (TableData != null)
            {
                if (!ResultAscending)
                {
                    TableData = TableData.OrderBy(td => td.Pass).ToList();
                    ResultSortIcon = SortIconUp;
                    ResultAscending = true;
                }
                else
                {
                    TableData = TableData.OrderByDescending(td => td.Pass).ToList();
                    ResultSortIcon = SortIconDown;
                    ResultAscending = false;
                }
                ResetSortIcons(resultIcon: false);
            }
        }

        /// <summary>
        /// Can Choose What Sort Icons You Want to Reset.
        /// Defaults to Reset All Icons.
        /// </summary>
        public void ResetSortIcons(bool deviceIcon = true, bool dateIcon = true, bool n95Icon = true, bool resultIcon = true)
        {
            // Only the icons are reset; each column's ascending flag keeps its state.
            if (deviceIcon)
            {
                DeviceSortIcon = SortIconDefault;
            }
            if (dateIcon)
            {
                DateSortIcon = SortIconDefault;
            }
            if (n95Icon)
            {
                N95SortIcon = SortIconDefault;
            }
            if (resultIcon)
            {
                ResultSortIcon = SortIconDefault;
            }
        }

        /// <summary>
        /// File name passed to the browser for the exported CSV.
        /// </summary>
        private string DownloadCSVFilename = "validation_table_data.csv";
        /// <summary>
        /// Bound directly as the Download CSV click handler. After the export, only the
        /// BlazorNative environment shows a modal reporting whether the download succeeded; other
        /// environments show nothing.
        /// </summary>
        private async void Download()
        {
            var isSuccessfulDownload = await DownloadCSV();
            if (AppState.EnvironmentType == EnvironmentType.BlazorNative)
            {
                ModalOptions options = new ModalOptions { HideCloseButton = true, Position = ModalPosition.Middle };
                ModalParameters parameters = new ModalParameters
                {
                    { "isSuccessfulDownload", isSuccessfulDownload }
                };
                Modal.Show<DownloadingNativeModal>("", parameters, options);
            }
        }
        private async Task<bool> DownloadCSV()
        {
            // The empty check below only catches a null view, because any list, even an empty one,
            // yields at least the header line.
            var csv = GenerateCSV(TableData);

            if (String.IsNullOrEmpty(csv))
            {
                Console.WriteLine($"Table Data is Empty cannot download Data");
                return false;
            }

            return await DownloadCsvUsingJSRuntime(csv, DownloadCSVFilename);
        }

        /// <summary>
        /// Return CSV Format String
        /// </summary>
        private string GenerateCSV(List<ValidationCheckModel> TableData)
        {
            // A null view gives an empty string, which DownloadCSV treats as nothing to export.
            if (TableData == null)
            {
                return "";
            }
            var csvString = new StringBuilder();

            // Define headers
            var headers = $"Device Serial No.,Date,N95,Pass";
            csvString.AppendLine(headers);

            // Add rows
            foreach (ValidationCheckModel validationRecord in TableData)
            {
                string deviceSerialNumber = GetDeviceSerialNumber(validationRecord.DeviceId);
                string date = validationRecord.CheckDate.ToLocalTime().ToString("MM/dd/yyyy hh:mm tt");
                // Fields are joined with bare commas and no quoting, and the booleans are written
                // as True or False by their ToString.
                var newLine = $"{deviceSerialNumber},{date},{validationRecord.N95Compliant},{validationRecord.Pass}";
                csvString.AppendLine(newLine);
            }
            
            return csvString.ToString();
        }

        private async Task<bool> DownloadCsvUsingJSRuntime(string content, string filename)
        {
            // Calls the JavaScript function downloadCsv through the app state's runtime with the
            // text and file name, and returns the boolean it reports.
            return await AppState.jsRuntime.InvokeAsync<bool>("downloadCsv", content, filename);
        }
    }
}
