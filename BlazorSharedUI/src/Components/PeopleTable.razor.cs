/*
 * Renders a searchable, filterable, sortable and paged people table as a Blazor component,
 * building its markup by hand in BuildRenderTree. The parent supplies the full list through
 * AllTableData. RefreshTableData narrows that list into TableData by search text, status and
 * next-due date range, the sort methods reorder TableData, and the render slices one page of it
 * using CurPage and peoplePerPage. Row actions, selection and deletion are not handled here; they
 * are raised as EventCallbacks, so the parent owns those changes. The column chooser's Items list
 * decides which cells are drawn and which columns go into the CSV export, and the page size is
 * kept in browser local storage.
 */
using Api.Client;
using RenneRix;
using Blazored.LocalStorage;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using BlazorSharedUI.Shared;
using System.IO;
using System.Reflection;
using System.Text;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using System.Collections;

namespace BlazorSharedUI.Components
{
    /// <summary>
    /// The markup comes from code rather than a Razor template, so every element, attribute and
    /// sequence number lives in BuildRenderTree below.
    /// </summary>
    [Authorize]
    public class PeopleTable : ComponentBase
    {
        /// <summary>
        /// Local storage holds only the page size, under the key PeoplePerPage. OnInitializedAsync
        /// reads it, and UpdatePeoplePerPage writes it whenever the page-size select changes.
        /// </summary>
        [Inject]
        private ILocalStorageService localStorage { get; set; }
        [Inject] IStringLocalizer<SharedResource> SharedLoc { get; set; }
        /// <summary>
        /// Supplies IsWeb, which gates the reminders button, and EnvironmentType, which picks how
        /// CSV cells are read and whether the download modal is shown. It also supplies the
        /// jsRuntime that performs the download.
        /// </summary>
        [Inject] IAppState AppState { get; set; }
        /// <summary>
        /// Used only to move to the import page.
        /// </summary>
        [Inject] NavigationManager Nav { get; set; }
        /// <summary>
        /// Holds this component's strings. Column labels from Items are also looked up here as
        /// keys, and when no entry exists the localizer returns the key text itself.
        /// </summary>
        [Inject] IStringLocalizer<PeopleTable> Loc { get; set; }
        /// <summary>
        /// Cascaded by Blazored.Modal and used only by Download to show the result modal on native
        /// builds.
        /// </summary>
        [CascadingParameter] public IModalService Modal { get; set; }
        /// <summary>
        /// Drives the display style of the next-due date range dropdown. Its button flips it, and
        /// it is cleared when the mouse leaves the date group.
        /// </summary>
        private bool ShowDatesDropdown = false;
        /// <summary>
        /// showStatus, showColumn and showMore each gate one control in the filter bar, and
        /// together they also set the width of the search box.
        /// </summary>
        [Parameter] public bool showStatus { get; set; } = true;
        [Parameter] public bool showColumn { get; set; } = true;
        [Parameter] public bool showMore { get; set; } = true;
        /// <summary>
        /// Off by default, so the date range picker stays hidden unless the parent turns it on. The
        /// date filter in RefreshTableData still applies whatever startdate and enddate hold.
        /// </summary>
        [Parameter] public bool showDate { get; set; }
        [Parameter] public EventCallback OnCreatePersonClicked { get; set; }
        /// <summary>
        /// Each row callback carries only the person's Id, so the receiver has to look up the
        /// person itself.
        /// </summary>
        [Parameter] public EventCallback<int> OnPersonDetailsClicked { get; set; }
        [Parameter] public EventCallback<int> OnEditPersonClicked { get; set; }
        [Parameter] public EventCallback<int> OnFitTestCardClicked { get; set; }
        [Parameter] public EventCallback<int> OnPersonRemindersClicked { get; set; }
        /// <summary>
        /// Raised both by the row checkbox and by the Select button. The row checkbox raises it
        /// whether it is being ticked or unticked, so the receiver decides what a repeated Id
        /// means.
        /// </summary>
        [Parameter] public EventCallback<int> OnPersonSelected { get; set; }
        [Parameter] public EventCallback<int> OnPersonDeselected { get; set; }
        /// <summary>
        /// Raised at the end of ToggleSelectAll with the resulting id list.
        /// </summary>
        [Parameter] public EventCallback<List<int>> OnSelectAllChanged { get; set; }
        /// <summary>
        /// isChecked reads this to tick row checkboxes. ToggleSelectAll may replace it with a fresh
        /// list or add to it, and the next parameter update from the parent sets it again.
        /// </summary>
        [Parameter] public List<int> SelectedPeopleIds { get; set; } = new List<int>();
        /// <summary>
        /// Unlike the other row callbacks, this one passes the whole summary model rather than the
        /// Id.
        /// </summary>
        [Parameter] public EventCallback<PersonSummaryModel> OnPersonDeleteClicked { get; set; }
        /// <summary>
        /// Compared with each row's Id to choose between the Select and Deselect buttons. When it
        /// is null, every row shows Select.
        /// </summary>
        [Parameter] public int? SelectedPersonId { get; set; }
        [Parameter] public bool HideEditButton { get; set; }
        [Parameter] public bool HideFitTestCardButton { get; set; }
        [Parameter] public bool HideRemindersButton { get; set; }
        [Parameter] public bool ShowSelectButton { get; set; }
        [Parameter] public bool ShowDeleteButton { get; set; }
        /// <summary>
        /// When true, the render resets TableData to AllTableData even if the counts match, as long
        /// as no status filter or search is active, and then clears the local copy of the flag.
        /// </summary>
        [Parameter] public bool isTableEdited { get; set; }
        /// <summary>
        /// This will hold every person in the database, regardless of searches or filters
        /// </summary>
        [Parameter] public List<PersonSummaryModel> AllTableData { get; set; }
        /// <summary>
        /// Hides the More menu, the Create Person button and all per-row edit, card and reminder
        /// buttons.
        /// </summary>
        [Parameter] public bool isImporting { get; set; }
        private List<string> selectedItems = new List<string>();
        private bool? DownloadPeopleCSV { get; set; } = false;
        private bool? importPeople { get; set; } = false;
        private DateTimeOffset DateNow = DateTimeOffset.Now;
        /// <summary>
        /// This will hold the people data currently shown on the page
        /// </summary>
        private List<PersonSummaryModel> TableData { get; set; }

        /// <summary>
        /// Null until the user types. After the box is cleared it holds an empty string, which
        /// still passes the null test in RefreshTableData but matches every person whose Name or
        /// EmployeeId is non-null.
        /// </summary>
        private string SearchString { get; set; }
        private DateTime? nextduedate { get; set; }
        /// <summary>
        /// Inclusive lower and upper bounds on NextDue, set from the two date inputs. Either bound
        /// may be null to leave that side open.
        /// </summary>
        private DateTime? startdate { get; set; }
        private DateTime? enddate { get; set; }
        /// <summary>
        /// File name handed to the JavaScript download together with the CSV text.
        /// </summary>
        private string DownloadCSVFilename = "people_table_data.csv";

        /// <summary>
        /// Number of people shown on the page
        /// </summary>
        private int peoplePerPage { get; set; } = 10;
        /// <summary>
        /// The current page the user is on
        /// </summary>
        private int CurPage = 1;

        /// <summary>
        /// One direction flag per sortable column. When the flag is false, the next click on that
        /// column sorts ascending; when true, it sorts descending; either way the flag then flips.
        /// Sorting a different column leaves these flags untouched.
        /// </summary>
        private bool NameAscending = false;
        private bool EmployeeIdAscending = false;
        private bool CompanyAscending = false;
        private bool LastTestAscending = false;
        private bool DueDateAscending = false;
        private bool StatusAscending = false;

        /// <summary>
        /// Font Awesome classes for the header sort icons. fa-sort is the neutral state, and
        /// fa-sort-up or fa-sort-down marks the active column and its direction.
        /// </summary>
        private string NameSortIcon = "fa fa-sort ml-1 hover-pointer";
        private string EmployeeIdSortIcon = "fa fa-sort ml-1 hover-pointer";
        private string CompanySortIcon = "fa fa-sort ml-1 hover-pointer";
        private string LastTestDateSortIcon = "fa fa-sort ml-1 hover-pointer";
        private string DueDateSortIcon = "fa fa-sort ml-1 hover-pointer";
        private string StatusSortIcon = "fa fa-sort ml-1 hover-pointer";

        /// <summary>
        /// Tracks the header select-all checkbox. It is flipped only by ToggleSelectAll and is not
        /// derived from SelectedPeopleIds.
        /// </summary>
        private bool selectAll = false;
        /// <summary>
        /// -1 --> All,
        /// 0 --> Overdue, 1 --> Up to date, 2 --> Upcoming
        /// </summary>
        private int? FilterStatus { get; set; } = -1;
        /// <summary>
        /// Turns on the selection column in both the header and every row, read through
        /// IsCheckboxShown.
        /// </summary>
        [Parameter]
        public bool showCheckbox { get; set; } = false;

        /// <summary>
        /// Renders the filter bar, the people table and the pagination
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals per call site, which the Blazor diff relies on,
            // and elements emitted inside loops reuse the same numbers on each pass. New markup
            // needs its own literal numbers, not values computed at run time.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-8");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "form-row d-flex align-items-end");

            // Search box
            builder.OpenElement(6, "div");
            // When showStatus, showColumn and showMore are all true the search box is col-3;
            // turning any one of them off widens it to col-8.
            builder.AddAttribute(7, "class", "details " + (showStatus && showColumn && showMore ? "form-group col-3" : "form-group col-8"));
            builder.OpenElement(8, "label");
            builder.AddAttribute(9, "class", "text-melnelix-grey");
            builder.AddAttribute(10, "for", "inputSearch");
            builder.AddContent(11, Loc["Search for people"]);
            builder.CloseElement();
            builder.OpenElement(13, "input");
            builder.AddAttribute(14, "type", "text");
            builder.AddAttribute(15, "class", "form-control radius-8");
            builder.AddAttribute(16, "id", "inputSearch");
            builder.AddAttribute(17, "placeholder", SharedLoc["Search"]);
            // oninput fires on every keystroke, so each typed character refilters the list through
            // UpdateSearchString and returns to page 1.
            builder.AddAttribute(18, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => UpdateSearchString((string)e.Value)));
            builder.CloseElement();
            builder.CloseElement();

            // Next due date range
            if (showDate)
            {
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "form-group col-md-2");
                builder.AddAttribute(21, "style", "min-width:200px");
                // Moving the mouse out of the whole date group closes the dropdown, so the two
                // date inputs stay reachable only while the pointer is inside it.
                builder.AddAttribute(22, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, HideDatesDropdown));
                builder.OpenElement(23, "label");
                builder.AddAttribute(24, "class", "text-melnelix-grey");
                builder.AddAttribute(25, "for", "inputDate");
                builder.AddContent(26, Loc["NextDueDate"]);
                builder.CloseElement();
                builder.OpenElement(28, "button");
                builder.AddAttribute(29, "class", "dropdown-toggle form-control radius-8 exo-400 font-size-14 px-2");
                builder.AddAttribute(30, "style", "min-width:200px");
                builder.AddAttribute(31, "type", "button");
                builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleDatesDropdown));
                // Shows the chosen range, with placeholder text for an open end; see
                // DateRangeDisplay.
                builder.AddContent(33, DateRangeDisplay(startdate, enddate));
                builder.CloseElement();
                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "dropdown-menu mt-n1 ml-2");
                builder.AddAttribute(37, "style", "display: " + (ShowDatesDropdown ? "block" : "none"));
                builder.OpenElement(38, "label");
                builder.AddAttribute(39, "class", "dropdown-item");
                builder.OpenElement(40, "label");
                builder.AddAttribute(41, "class", "text-melnelix-grey exo-400 font-size-13");
                builder.AddAttribute(42, "for", "startdate");
                builder.AddContent(43, Loc["Start Date"]);
                builder.CloseElement();
                builder.OpenElement(45, "input");
                builder.AddAttribute(46, "type", "date");
                builder.AddAttribute(47, "class", "form-control radius-8");
                builder.AddAttribute(48, "id", "startdate");
                // A cleared HTML date input reports an empty string, which ChangeStartDate turns
                // back into null.
                builder.AddAttribute(49, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => ChangeStartDate((string)e.Value)));
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(51, "label");
                builder.AddAttribute(52, "class", "dropdown-item");
                builder.OpenElement(53, "label");
                builder.AddAttribute(54, "class", "text-melnelix-grey exo-400 font-size-13");
                builder.AddAttribute(55, "for", "enddate");
                builder.AddContent(56, Loc["End Date"]);
                builder.CloseElement();
                builder.OpenElement(58, "input");
                builder.AddAttribute(59, "type", "date");
                builder.AddAttribute(60, "class", "form-control radius-8");
                builder.AddAttribute(61, "id", "enddate");
                builder.AddAttribute(62, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => ChangeEndDate((string)e.Value)));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Status filter
            if (showStatus)
            {
                builder.OpenElement(63, "div");
                builder.AddAttribute(64, "class", "form-group col-3");
                builder.OpenElement(65, "label");
                builder.AddAttribute(66, "class", "text-melnelix-grey");
                builder.AddAttribute(67, "for", "inputStatus");
                builder.AddContent(68, SharedLoc["Status"]);
                builder.CloseElement();
                // The select is not bound to FilterStatus. It keeps the browser's own selection,
                // starting at All, and each change is pushed through UpdateStatus.
                builder.OpenElement(70, "select");
                builder.AddAttribute(71, "id", "inputStatus");
                builder.AddAttribute(72, "class", "form-control radius-8 hover-pointer");
                builder.AddAttribute(73, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => UpdateStatus((string)e.Value)));
                builder.OpenElement(74, "option");
                // Option values are the integers RefreshTableData compares with each person's
                // status cast to int, and -1 means no status filter.
                builder.AddAttribute(75, "value", "-1");
                builder.AddAttribute(76, "selected");
                builder.AddContent(77, SharedLoc["All"]);
                builder.CloseElement();
                builder.OpenElement(79, "option");
                builder.AddAttribute(80, "value", "0");
                builder.AddContent(81, SharedLoc["Overdue"]);
                builder.CloseElement();
                builder.OpenElement(83, "option");
                builder.AddAttribute(84, "value", "1");
                builder.AddContent(85, Loc["Up to Date"]);
                builder.CloseElement();
                builder.OpenElement(87, "option");
                builder.AddAttribute(88, "value", "2");
                builder.AddContent(89, Loc["Upcoming"]);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Column chooser
            if (showColumn)
            {
                builder.OpenElement(90, "div");
                builder.AddAttribute(91, "class", "form-group col-3 ");
                builder.AddAttribute(92, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, HideDropdownColumn));
                builder.AddMarkupContent(93, "<label class=\"text-melnelix-grey\" for=\"inputStatus\"></label>\r\n                        ");
                builder.OpenElement(94, "button");
                builder.AddAttribute(95, "class", "dropdown-toggle form-control radius-8");
                builder.AddAttribute(96, "type", "button");
                builder.AddAttribute(97, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleDropdownColumn));
                builder.AddContent(98, Loc["Column"]);
                builder.CloseElement();
                builder.OpenElement(100, "div");
                builder.AddAttribute(101, "class", "dropdown-menu mt-n1");
                builder.AddAttribute(102, "style", "display: " + (ShowDropdownColumn ? "block" : "none"));
                // One checkbox per Items entry. Name is disabled, so it can never be hidden. Each
                // change calls OnItemChanged with the item captured for that pass, which flips its
                // IsSelected.
                foreach (var item in Items)
                {
                    builder.OpenElement(103, "label");
                    builder.AddAttribute(104, "class", "dropdown-item");
                    builder.OpenElement(105, "input");
                    builder.AddAttribute(106, "type", "checkbox");
                    builder.AddAttribute(107, "checked", item.IsSelected);
                    builder.AddAttribute(108, "disabled", item.IsDisabled);
                    builder.AddAttribute(109, "onclick", "console.log('" + item.IsSelected.ToString() + "', '" + Loc[item.Label].Value + "')");
                    builder.AddAttribute(110, "value", "item.IsSelected");
                    builder.AddAttribute(111, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => OnItemChanged(item)));
                    builder.CloseElement();
                    builder.AddContent(113, Loc[item.Label]?.Value ?? "");
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            // More options
            if (showMore && !isImporting)
            {
                builder.OpenElement(114, "div");
                builder.AddAttribute(115, "class", "form-group col-3");
                builder.AddAttribute(116, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, HideMoreDropdown));
                builder.AddMarkupContent(117, "<label class=\"text-melnelix-grey\" for=\"inputStatus\"></label>\r\n                        ");
                builder.OpenElement(118, "button");
                builder.AddAttribute(119, "class", "dropdown-toggle form-control radius-8");
                builder.AddAttribute(120, "type", "button");
                builder.AddAttribute(121, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleMoreDropdown));
                builder.AddContent(122, SharedLoc["More"]);
                builder.CloseElement();
                builder.OpenElement(124, "div");
                builder.AddAttribute(125, "class", "dropdown-menu mt-n1");
                builder.AddAttribute(126, "style", "display: " + (ShowDropdownMore ? "block" : "none"));
                builder.OpenElement(127, "label");
                builder.AddAttribute(128, "class", "dropdown-item");
                builder.AddMarkupContent(129, "<i class=\"fa fa-cloud-download-alt\"></i>\r\n                                ");
                builder.OpenElement(130, "input");
                builder.AddAttribute(131, "type", "button");
                builder.AddAttribute(132, "class", "btn-melnelix-text-black fill-width");
                builder.AddAttribute(133, "value", SharedLoc["Download CSV"].Value);
                // Download exports the whole filtered and sorted TableData, not only the page on
                // screen.
                builder.AddAttribute(134, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Download));
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(136, "label");
                builder.AddAttribute(137, "class", "dropdown-item");
                builder.AddMarkupContent(138, "<i class=\"fa fa-cloud-upload-alt\"></i>\r\n                                ");
                builder.OpenElement(139, "input");
                builder.AddAttribute(140, "type", "button");
                builder.AddAttribute(141, "class", "btn-melnelix-text-black fill-width");
                builder.AddAttribute(142, "value", Loc["Import People"].Value);
                // Leaves this page for the import route rather than opening anything in place.
                builder.AddAttribute(143, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ImportPeople));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // Create person button
            builder.OpenElement(145, "div");
            builder.AddAttribute(146, "class", "col-4 d-flex justify-content-end pb-3 pt-4");
            if (!isImporting)
            {
                builder.OpenElement(147, "button");
                // The parent's callback is wired directly, with no Id involved.
                builder.AddAttribute(148, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreatePersonClicked));
                builder.AddAttribute(149, "class", "exo-700 btn btn-melnelix-primary");
                builder.AddMarkupContent(150, "<i class=\"fas fa-plus\"></i>  ");
                builder.AddContent(151, Loc["Create Person"]);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // People table
            builder.OpenElement(153, "div");
            builder.AddAttribute(154, "class", "w-100 card radius-8 shadow");
            builder.AddAttribute(155, "style", "min-height: 10rem;");
            builder.OpenElement(156, "table");
            builder.AddAttribute(157, "id", "datatable");
            builder.AddAttribute(158, "position", "sticky");
            builder.AddAttribute(159, "class", "table radius-8 ");
            builder.AddAttribute(160, "style", "width:100%");
            builder.OpenElement(161, "thead");
            builder.AddAttribute(162, "class", "bg-gray-light");
            builder.OpenElement(163, "tr");
            if (IsCheckboxShown())
            {
                builder.OpenElement(164, "th");
                builder.OpenElement(165, "input");
                builder.AddAttribute(166, "type", "checkbox");
                // Ticking this selects every person in TableData, which covers all pages of the
                // current filter, not just the visible rows.
                builder.AddAttribute(167, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, ToggleSelectAll));
                builder.AddAttribute(168, "checked", selectAll);
                builder.CloseElement();
                builder.CloseElement();
            }
            if (IsColumnShown("Name"))
            {
                builder.OpenElement(169, "th");
                builder.AddAttribute(170, "class", "exo-600");
                builder.OpenElement(171, "i");
                builder.AddAttribute(172, "class", NameSortIcon);
                builder.AddAttribute(173, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SortByName));
                builder.CloseElement();
                builder.AddContent(174, " ");
                builder.AddContent(175, SharedLoc["Name"]);
                builder.CloseElement();
            }
            if (IsColumnShown("EmployeeId"))
            {
                builder.OpenElement(176, "th");
                builder.AddAttribute(177, "class", "exo-600");
                builder.OpenElement(178, "i");
                builder.AddAttribute(179, "class", EmployeeIdSortIcon);
                builder.AddAttribute(180, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SortByEmployeeId));
                builder.CloseElement();
                builder.AddContent(181, " ");
                builder.AddContent(182, SharedLoc["EmployeeId"]);
                builder.CloseElement();
            }
            if (IsColumnShown("Company"))
            {
                builder.OpenElement(183, "th");
                builder.AddAttribute(184, "class", "exo-600");
                builder.OpenElement(185, "i");
                builder.AddAttribute(186, "class", CompanySortIcon);
                builder.AddAttribute(187, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SortByCompany));
                builder.CloseElement();
                builder.AddContent(188, " ");
                builder.AddContent(189, SharedLoc["Company"]);
                builder.CloseElement();
            }
            // Medical Clearance is the only data column without a sort icon or sort method.
            if (IsColumnShown("Medical Clearance"))
            {
                builder.OpenElement(190, "th");
                builder.AddAttribute(191, "class", "exo-600");
                builder.AddContent(192, Loc["Medical Clearance"]);
                builder.CloseElement();
            }
            if (IsColumnShown("Last Test"))
            {
                builder.OpenElement(193, "th");
                builder.AddAttribute(194, "class", "exo-600");
                builder.OpenElement(195, "i");
                builder.AddAttribute(196, "class", LastTestDateSortIcon);
                builder.AddAttribute(197, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SortByLastTestDate));
                builder.CloseElement();
                builder.AddContent(198, " ");
                builder.AddContent(199, Loc["Last Test"]);
                builder.CloseElement();
            }
            if (IsColumnShown("Next Due"))
            {
                builder.OpenElement(200, "th");
                builder.AddAttribute(201, "class", "exo-600");
                builder.OpenElement(202, "i");
                builder.AddAttribute(203, "class", DueDateSortIcon);
                builder.AddAttribute(204, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SortByNextDueDate));
                builder.CloseElement();
                builder.AddContent(205, " ");
                builder.AddContent(206, Loc["Next Due"]);
                builder.CloseElement();
            }
            if (IsColumnShown("Status"))
            {
                builder.OpenElement(207, "th");
                builder.AddAttribute(208, "class", "exo-600");
                builder.OpenElement(209, "i");
                builder.AddAttribute(210, "class", StatusSortIcon);
                builder.AddAttribute(211, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SortByStatus));
                builder.CloseElement();
                builder.AddContent(212, " ");
                builder.AddContent(213, SharedLoc["Status"]);
                builder.CloseElement();
            }
            builder.OpenElement(214, "th");
            builder.AddAttribute(215, "class", "exo-600");
            builder.OpenElement(216, "select");
            builder.AddAttribute(217, "id", "peoplePerPage");
            builder.AddAttribute(218, "class", "form-control radius-8 hover-pointer mt-1");
            builder.AddAttribute(219, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => UpdatePeoplePerPage((string)e.Value)));
            builder.OpenElement(220, "option");
            // The current size is always the first, selected option, and the fixed choices below
            // skip whichever one equals it, so no value appears twice. A stored size outside 10,
            // 20, 50 and 100, such as 25, still shows as that first option.
            builder.AddAttribute(221, "value", peoplePerPage);
            builder.AddAttribute(222, "selected");
            builder.AddContent(223, peoplePerPage);
            builder.CloseElement();
            if (peoplePerPage != 10)
            {
                builder.OpenElement(224, "option");
                builder.AddAttribute(225, "value", "10");
                builder.AddContent(226, " 10");
                builder.CloseElement();
            }
            if (peoplePerPage != 20)
            {
                builder.OpenElement(227, "option");
                builder.AddAttribute(228, "value", "20");
                builder.AddContent(229, " 20");
                builder.CloseElement();
            }
            if (peoplePerPage != 50)
            {
                builder.OpenElement(230, "option");
                builder.AddAttribute(231, "value", "50");
                builder.AddContent(232, " 50");
                builder.CloseElement();
            }
            if (peoplePerPage != 100)
            {
                builder.OpenElement(233, "option");
                builder.AddAttribute(234, "value", "100");
                builder.AddContent(235, " 100");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(237, "tbody");
            // Show the full list again when no filter or search is active and the data has changed
            if (TableData == null
                || (FilterStatus == -1
                    && (TableData.Count != AllTableData.Count || isTableEdited)
                    && string.IsNullOrEmpty(SearchString)))
            {
                // Reached when RefreshTableData has not filled TableData yet, or when the parent's
                // list changed size or isTableEdited is set while no status or search is active.
                // Date bounds are not part of this test. After UpdateStatus runs with All,
                // FilterStatus is null rather than -1, so from then on only the null TableData
                // case reaches here.
                TableData = AllTableData;
                // Only the local copy is cleared; the parent's next parameter set supplies its own
                // value.
                isTableEdited = false;
            }
            if (TableData != null)
            {
                // When TableData holds fewer people than one page, the whole list is shown
                // regardless of CurPage. Otherwise page N skips (N-1)*peoplePerPage rows: with 45
                // people, 20 per page and CurPage 3, 40 are skipped and the last 5 shown. A
                // CurPage past the end yields an empty body.
                IEnumerable<PersonSummaryModel> pageData = TableData.Count < peoplePerPage
                    ? TableData
                    : TableData.Skip((CurPage - 1) * peoplePerPage).Take(peoplePerPage);
                foreach (var person in pageData)
                {
                    builder.OpenElement(238, "tr");
                    if (IsCheckboxShown())
                    {
                        builder.OpenElement(239, "td");
                        builder.OpenElement(240, "input");
                        builder.AddAttribute(241, "type", "checkbox");
                        // Ticked when the Id is in SelectedPeopleIds. The handler raises
                        // OnPersonSelected for both ticking and unticking, so the parent's list
                        // decides the next state.
                        builder.AddAttribute(242, "checked", isChecked(person.Id));
                        builder.AddAttribute(243, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, new Func<Task>(() => OnPersonSelected.InvokeAsync(person.Id))));
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    if (IsColumnShown("Name"))
                    {
                        builder.OpenElement(244, "td");
                        builder.OpenElement(245, "button");
                        builder.AddAttribute(246, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(async () => await OnPersonDetailsClicked.InvokeAsync(person.Id))));
                        builder.AddAttribute(247, "class", "btn btn-melnelix-text-black exo-500 text-left");
                        builder.AddContent(248, person.Name);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    if (IsColumnShown("EmployeeId"))
                    {
                        builder.OpenElement(249, "td");
                        builder.AddContent(250, person.EmployeeId);
                        builder.CloseElement();
                    }
                    if (IsColumnShown("Company"))
                    {
                        builder.OpenElement(251, "td");
                        builder.AddContent(252, person.Company);
                        builder.CloseElement();
                    }
                    if (IsColumnShown("Medical Clearance"))
                    {
                        builder.OpenElement(253, "td");
                        builder.AddAttribute(254, "class", "d-flex justify-content-center pr-4");
                        // Medical clearance is drawn as a disabled checkbox, checked when true, so
                        // it cannot be changed from the table.
                        if (person.MedicalClearance)
                        {
                            builder.AddMarkupContent(255, "<input class=\"form-check-input\" type=\"checkbox\" value disabled checked>");
                        }
                        else
                        {
                            builder.AddMarkupContent(256, "<input class=\"form-check-input\" type=\"checkbox\" value disabled>");
                        }
                        builder.CloseElement();
                    }
                    if (IsColumnShown("Last Test"))
                    {
                        builder.OpenElement(257, "td");
                        // Shown in local time with a 12-hour clock and AM or PM marker; a null
                        // LastTest leaves the cell empty.
                        builder.AddContent(258, person.LastTest?.ToLocalTime().ToString("MM/dd/yyyy hh:mm tt"));
                        builder.CloseElement();
                    }
                    if (IsColumnShown("Next Due"))
                    {
                        builder.OpenElement(259, "td");
                        builder.AddContent(260, person.NextDue?.ToLocalTime().ToString("MM/dd/yyyy"));
                        builder.CloseElement();
                    }
                    if (IsColumnShown("Status"))
                    {
                        builder.OpenElement(261, "td");
                        // Only UpToDate gets the green badge, and any other status value is drawn
                        // as the red Overdue badge.
                        if (person.Status == PersonStatus.UpToDate)
                        {
                            builder.OpenElement(262, "div");
                            builder.AddAttribute(263, "class", "bg-green radius-8 text-center");
                            builder.OpenElement(264, "span");
                            builder.AddAttribute(265, "class", "exo-500");
                            builder.AddContent(266, Loc["Up to Date"]);
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.OpenElement(267, "div");
                            builder.AddAttribute(268, "class", "bg-red radius-8 text-center");
                            builder.OpenElement(269, "span");
                            builder.AddAttribute(270, "class", "exo-500");
                            builder.AddContent(271, SharedLoc["Overdue"]);
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                    }
                    builder.OpenElement(272, "td");
                    if (!isImporting)
                    {
                        if (!HideEditButton)
                        {
                            builder.OpenElement(273, "button");
                            builder.AddAttribute(274, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(async () => await OnEditPersonClicked.InvokeAsync(person.Id))));
                            builder.AddAttribute(275, "class", "exo-700 pl-3 btn btn-edit");
                            builder.AddMarkupContent(276, "<i class=\"fas fa-pencil-alt\"></i>");
                            builder.CloseElement();
                        }
                        if (!HideFitTestCardButton)
                        {
                            // Overdue people get a greyed button with no click handler, so their
                            // fit test card cannot be opened from here.
                            if (person.Status == PersonStatus.Overdue)
                            {
                                builder.AddMarkupContent(277, "<button class=\"exo-700 pl-3 btn btn-edit\" style=\"color:lightgray; cursor:default\"><i class=\"fas fa-id-card\"></i></button>");
                            }
                            else
                            {
                                builder.OpenElement(278, "button");
                                builder.AddAttribute(279, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(async () => await OnFitTestCardClicked.InvokeAsync(person.Id))));
                                builder.AddAttribute(280, "class", "exo-700 pl-3 btn btn-edit");
                                builder.AddMarkupContent(281, "<i class=\"fas fa-id-card\"></i>");
                                builder.CloseElement();
                            }
                        }
                        // Reminders are offered only when AppState reports a web host and the
                        // parent has not hidden the button.
                        if (!HideRemindersButton && AppState.IsWeb)
                        {
                            builder.OpenElement(282, "button");
                            builder.AddAttribute(283, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(async () => await OnPersonRemindersClicked.InvokeAsync(person.Id))));
                            builder.AddAttribute(284, "class", "exo-700 pl-3 btn btn-edit");
                            builder.AddMarkupContent(285, "<i class=\"fas fa-user-clock\"></i>");
                            builder.CloseElement();
                        }
                    }
                    if (ShowSelectButton)
                    {
                        // The row matching SelectedPersonId shows Deselect and raises
                        // OnPersonDeselected; every other row shows Select and raises
                        // OnPersonSelected.
                        if (SelectedPersonId != person.Id)
                        {
                            builder.OpenElement(286, "button");
                            builder.AddAttribute(287, "class", "btn btn-melnelix-secondary");
                            builder.AddAttribute(288, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => OnPersonSelected.InvokeAsync(person.Id))));
                            builder.AddContent(289, Loc["Select"]);
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.OpenElement(290, "button");
                            builder.AddAttribute(291, "class", "btn btn-melnelix-primary");
                            builder.AddAttribute(292, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => OnPersonDeselected.InvokeAsync(person.Id))));
                            builder.AddContent(293, Loc["Deselect"]);
                            builder.CloseElement();
                        }
                    }
                    if (ShowDeleteButton)
                    {
                        builder.OpenElement(294, "button");
                        // The delete callback receives the whole summary model rather than only
                        // the Id.
                        builder.AddAttribute(295, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(async () => await OnPersonDeleteClicked.InvokeAsync(person))));
                        builder.AddAttribute(296, "class", "exo-700 pl-3 btn btn-edit");
                        builder.AddMarkupContent(297, "<i class=\"fas fa-trash\"></i>");
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Pagination
            if (TableData != null && TableData.Count != 0)
            {
                // Pagination is skipped for a missing or empty list. PaginationTable gets the
                // filtered count rather than AllTableData's and reads the page through
                // GetCurrentPage on demand. OnPageChange writes back through ChangeCurPage, and
                // because the callback targets this component, Blazor re-renders it afterwards.
                builder.OpenComponent<PaginationTable>(298);
                builder.AddAttribute(299, "itemPerPage", peoplePerPage);
                builder.AddAttribute(300, "TableCount", TableData.Count);
                builder.AddAttribute(301, "OnPageChange", EventCallback.Factory.Create<int>(this, ChangeCurPage));
                builder.AddAttribute(302, "GetCurrentPage", (object)new Func<int>(GetCurrentPage));
                builder.CloseComponent();
            }
            // Local style for the white action buttons used in each row.
            builder.AddMarkupContent(303, "<style>\r\n    .btn-edit {\r\n        color: #52575C;\r\n        background-color: #FFF;\r\n    }\r\n</style>");
        }

        /// <summary>
        /// Checks if the checkbox corresponding to a person, with given ID, should be checked
        /// </summary>
        /// <param name="id">ID to check if selected</param>
        /// <returns></returns>
        private bool isChecked(int id)
        {
            //If they are selected, return true
            if (SelectedPeopleIds.Contains(id))
            {
                return true;
            }
            //Otherwise, they are not selected, return false
            return false;
        }


        /// <summary>
        /// Updates the number of people per page, and saves the value to local storage
        /// </summary>
        /// <param name="newPeoplePerPage">New number of people per page, passed as string</param>
        private async void UpdatePeoplePerPage(string newPeoplePerPage)
        {
            //Parse the value to an integer, and check that it is not -1. Then, assign it to peoplePerPage
            if (int.TryParse(newPeoplePerPage, out int result) && result != -1)
            {
                // Non-numeric text and -1 leave the size as it is. The page goes back to 1 because
                // the old page number may not exist at the new size. This is async void, so
                // peoplePerPage and CurPage are set before the first await and the render that
                // follows the event already sees them.
                peoplePerPage = result;
                CurPage = 1;
                //Save the value to local storage
                await localStorage.SetItemAsync("PeoplePerPage", peoplePerPage);
            }
        }

        /// <summary>
        /// Triggered when "Select all" is clicked.
        /// If all people are selected, then all people are deselected.
        /// Otherwise, all people are selected.
        /// </summary>
        private void ToggleSelectAll()
        {
            //Toggle the boolean value for selectAll
            selectAll = !selectAll;
            //If they are all not selected, then clear the Selected People Ids list
            if (!selectAll)
            {
                // Unticking clears the whole selection, including people outside the current
                // filter.
                SelectedPeopleIds = new List<int>();
            }
            else
            {
                //If all of the people can be selected

                //If the table data is not null
                if (TableData != null)
                {
                    //Add the people that are shown to SelectedPeopleIds
                    foreach (var person in TableData)
                    {
                        // Ids already selected are kept and never added twice; TableData covers
                        // every page of the current filter.
                        if (!SelectedPeopleIds.Contains(person.Id))
                            SelectedPeopleIds.Add(person.Id);
                    }
                }
                else
                {
                    //Otherwise, clear SelectedPeopleIds
                    SelectedPeopleIds = new List<int>();
                }
            }
            //Notify that the callback has changed
            OnSelectAllChanged.InvokeAsync(SelectedPeopleIds);
        }

        /// <summary>
        /// Toggles visability of the dates dropdown
        /// </summary>
        private void ToggleDatesDropdown()
        {
            ShowDatesDropdown = !ShowDatesDropdown;
        }

        /// <summary>
        /// Hides the dates dropdown
        /// </summary>
        private void HideDatesDropdown()
        {
            ShowDatesDropdown = false;
        }


        /// <summary>
        /// Given the startdate and enddate, returns
        /// a string with the formatted dates
        /// </summary>
        /// <param name="StartDate">StartDate will inpute into the Value of startdate InputDateTime field</param>
        /// <param name="EndDate">EndDate will inpute into the Value of enddate InputDateTime field</param>
        /// <returns></returns>
        protected string DateRangeDisplay(DateTime? StartDate, DateTime? EndDate)
        {
            // The date part is taken by splitting the culture's default DateTime text at the first
            // space and keeping the piece before it. A null bound shows the __/__/___ placeholder
            // instead.
            return (StartDate?.ToString().Split(' ')[0] ?? "__/__/___") + " - " + (EndDate?.ToString().Split(' ')[0] ?? "__/__/___");
        }

        /// <summary>
        /// Updates the value of startdate by parsing it as a DateTime
        /// </summary>
        /// <param name="datestring"></param>
        private void ChangeStartDate(string datestring)
        {
            if (!string.IsNullOrEmpty(datestring))
            {
                // The HTML date input sends yyyy-MM-dd, which DateTime.Parse reads as midnight at
                // the start of that day.
                startdate = DateTime.Parse(datestring);
            }
            else
            {
                startdate = null;
            }
            // Returns to page 1 because the filtered list may now be shorter than the current page
            // position.
            CurPage = 1;
            RefreshTableData();
        }

        /// <summary>
        /// Updates the value of enddate by parsing it as a DateTime
        /// </summary>
        /// <param name="datestring"></param>
        private void ChangeEndDate(string datestring)
        {
            if (!string.IsNullOrEmpty(datestring))
            {
                // This is also midnight at the start of the chosen day, so a NextDue that falls
                // later on that day compares greater and is left out.
                enddate = DateTime.Parse(datestring);
            }
            else
            {
                enddate = null;
            }

            CurPage = 1;
            RefreshTableData();
        }

        /// <summary>
        /// Resets the icons for all of the columns
        /// Except for the ones that are being called from
        /// </summary>
        /// <param name="nameIcon"></param>
        /// <param name="employeeIdicon"></param>
        /// <param name="companyIcon"></param>
        /// <param name="lastDateIcon"></param>
        /// <param name="dueDateIcon"></param>
        /// <param name="statusIcon"></param>
        public void ResetSortIcons(
                        bool nameIcon = true,
                        bool employeeIdicon = true,
                        bool companyIcon = true,
                        bool lastDateIcon = true,
                        bool dueDateIcon = true,
                        bool statusIcon = true
                        )
        {
            // Each true argument returns that column's icon to neutral. The sort methods pass
            // false only for their own column, so its arrow survives, and the direction flags are
            // not touched here.
            if (nameIcon)
            {
                NameSortIcon = "fa fa-sort ml-1 hover-pointer";
            }
            if (employeeIdicon)
            {
                EmployeeIdSortIcon = "fa fa-sort ml-1 hover-pointer";

            }
            if (companyIcon)
            {
                CompanySortIcon = "fa fa-sort ml-1 hover-pointer";

            }
            if (lastDateIcon)
            {
                LastTestDateSortIcon = "fa fa-sort ml-1 hover-pointer";
            }
            if (dueDateIcon)
            {
                DueDateSortIcon = "fa fa-sort ml-1 hover-pointer";
            }
            if (statusIcon)
            {
                StatusSortIcon = "fa fa-sort ml-1 hover-pointer";
            }
        }

        /// <summary>
        /// Each sort method builds a new TableData list with LINQ's stable OrderBy, so ties keep
        /// their current order and null keys come first ascending and last descending. Strings use
        /// the default, culture-sensitive comparer. The order lasts until RefreshTableData rebuilds
        /// TableData from AllTableData, and CurPage is left where it was.
        /// </summary>
        public void SortByName()
        {
            if (TableData != null)
            {
                if (!NameAscending)
                {
                    TableData = TableData.OrderBy(td => td.Name).ToList();
                    NameSortIcon = "fa fa-sort-up ml-1 hover-pointer";
                    NameAscending = true;
                }
                else
                {
                    TableData = TableData.OrderByDescending(td => td.Name).ToList();
                    NameSortIcon = "fa fa-sort-down ml-1 hover-pointer";
                    NameAscending = false;
                }

                ResetSortIcons(false, true, true, true, true, true);
            }

        }

        /// <summary>
        /// EmployeeId is compared as a string, so 100 sorts before 20.
        /// </summary>
        public void SortByEmployeeId()
        {
            if (TableData != null)
            {
                if (!EmployeeIdAscending)
                {
                    TableData = TableData.OrderBy(td => td.EmployeeId).ToList();
                    EmployeeIdSortIcon = "fa fa-sort-up ml-1 hover-pointer";
                    EmployeeIdAscending = true;
                }
                else
                {
                    TableData = TableData.OrderByDescending(td => td.EmployeeId).ToList();
                    EmployeeIdSortIcon = "fa fa-sort-down ml-1 hover-pointer";
                    EmployeeIdAscending = false;
                }

                ResetSortIcons(true, false, true, true, true, true);
            }
        }

        public void SortByCompany()
        {
            if (TableData != null)
            {
                if (!CompanyAscending)
                {
                    TableData = TableData.OrderBy(td => td.Company).ToList();
                    CompanySortIcon = "fa fa-sort-up ml-1 hover-pointer";
                    CompanyAscending = true;
                }
                else
                {
                    TableData = TableData.OrderByDescending(td => td.Company).ToList();
                    CompanySortIcon = "fa fa-sort-down ml-1 hover-pointer";
                    CompanyAscending = false;
                }
                ResetSortIcons(true, true, false, true, true, true);

            }
        }

        /// <summary>
        /// People with no LastTest are grouped first when ascending and last when descending.
        /// </summary>
        public void SortByLastTestDate()
        {
            if (TableData != null)
            {
                if (!LastTestAscending)
                {
                    TableData = TableData.OrderBy(td => td.LastTest).ToList();
                    LastTestDateSortIcon = "fa fa-sort-up ml-1 hover-pointer";
                    LastTestAscending = true;
                }
                else
                {
                    TableData = TableData.OrderByDescending(td => td.LastTest).ToList();
                    LastTestDateSortIcon = "fa fa-sort-down ml-1 hover-pointer";
                    LastTestAscending = false;
                }

                ResetSortIcons(true, true, true, false, true, true);
            }
        }

        /// <summary>
        /// Same ordering as SortByLastTestDate, using NextDue.
        /// </summary>
        public void SortByNextDueDate()
        {
            if (TableData != null)
            {
                if (!DueDateAscending)
                {
                    TableData = TableData.OrderBy(td => td.NextDue).ToList();
                    DueDateSortIcon = "fa fa-sort-up ml-1 hover-pointer";
                    DueDateAscending = true;
                }
                else
                {
                    TableData = TableData.OrderByDescending(td => td.NextDue).ToList();
                    DueDateSortIcon = "fa fa-sort-down ml-1 hover-pointer";
                    DueDateAscending = false;
                }

                ResetSortIcons(true, true, true, true, false, true);

            }
        }

        /// <summary>
        /// Orders by the enum's underlying integer, the same number the status filter compares
        /// against.
        /// </summary>
        public void SortByStatus()
        {
            if (TableData != null)
            {
                if (!StatusAscending)
                {
                    TableData = TableData.OrderBy(td => td.Status).ToList();
                    StatusSortIcon = "fa fa-sort-up ml-1 hover-pointer";
                    StatusAscending = true;
                }
                else
                {
                    TableData = TableData.OrderByDescending(td => td.Status).ToList();
                    StatusSortIcon = "fa fa-sort-down ml-1 hover-pointer";
                    StatusAscending = false;
                }

                ResetSortIcons(true, true, true, true, true, false);

            }
        }

        /// <summary>
        /// Handed to PaginationTable as a delegate, so it reads the live page number instead of
        /// holding a copied value.
        /// </summary>
        public int GetCurrentPage()
        {
            return CurPage;
        }

        /// <summary>
        /// Updates the value of the SearchString
        /// </summary>
        /// <param name="newValue"></param>
        private void UpdateSearchString(string newValue)
        {
            // SearchString holds the raw input, and lower-casing happens in RefreshTableData.
            SearchString = newValue;
            CurPage = 1;
            RefreshTableData();
        }

        /// <summary>
        /// Updates the value of nextduedate by parsing it as a DateTime
        /// </summary>
        /// <param name="datestring"></param>
        private void ChangeNextDueDate(string datestring)
        {
            if (!string.IsNullOrEmpty(datestring))
            {
                nextduedate = DateTime.Parse(datestring);
            }
            else
            {
                nextduedate = null;
            }

            RefreshTableData();
        }

        /// <summary>
        /// Filters the TableData by the current filters
        /// </summary>
        public void RefreshTableData()
        {
            // Every filter pass starts from the full list, which also drops any order applied by
            // the SortBy methods.
            TableData = AllTableData; // Set TableData to full Table Data list

            // if search string is not null or whitespace, refresh table
            if (SearchString != null)
            {
                // && binds tighter than ||, so a person matches when either a non-null Name or a
                // non-null EmployeeId contains the text, ignoring case through ToLower. Searching
                // jo matches Name Jordan or EmployeeId JO-12.
                TableData = TableData.Where(td => td.Name != null && td.Name.ToLower().Contains(SearchString.ToLower()) || td.EmployeeId != null && td.EmployeeId.ToLower().Contains(SearchString.ToLower())).ToList();
            }
            //If filters status is not all
            if (FilterStatus != null && FilterStatus != -1)
            {
                // A null or -1 FilterStatus keeps every status; otherwise only people whose status
                // cast to int equals it remain.
                List<PersonSummaryModel> TempTableData = TableData.Where(td => (int)td.Status == FilterStatus).ToList();
                Console.WriteLine(TempTableData.Count);
                TableData = TempTableData;
            }


            // A comparison with a null NextDue is false, so once either bound is set, people
            // without a next due date drop out.
            if (startdate != null && enddate != null)
            {
                // Both bounds are inclusive.
                TableData = TableData.Where(td => td.NextDue >= startdate && td.NextDue <= enddate).ToList();
            }

            else if (enddate != null)
            {
                TableData = TableData.Where(td => td.NextDue <= enddate).ToList();
            }
            else if (startdate != null)
            {
                TableData = TableData.Where(td => td.NextDue >= startdate).ToList();
            }

            // Requests a render, since this method is also called outside event handlers, for
            // example from OnParametersSetAsync.
            StateHasChanged();
        }
        /// <summary>
        /// Redirect to import data page
        /// </summary>
        private void ImportPeople()
        {
            // The two false arguments mean no forced page reload and no replacement of the history
            // entry.
            Nav.NavigateTo("/importdata", false, false);
        }

        /// <summary>
        /// Download table data in csv format
        /// </summary>
        private async void Download()
        {
            // async void: the click handler returns at this await, so any modal is shown after the
            // JavaScript call finishes, outside the event's own render.
            bool isSuccessfulDownload = await DownloadCSVPeople();
            // The modal sits at the bottom right with no close button, and it receives the success
            // flag as isSuccessfulDownload.
            ModalOptions options = new ModalOptions()
            {
                HideCloseButton = true,
                Position = ModalPosition.BottomRight,
            };
            ModalParameters parameters = new ModalParameters();
            parameters.Add("isSuccessfulDownload", isSuccessfulDownload);
            // On other hosts no modal is shown and the result is dropped.
            if (AppState.EnvironmentType == EnvironmentType.BlazorNative)
            {
                Modal.Show<DownloadingNativeModal>("", parameters, options);
            }
        }

        /// <summary>
        /// Like a search change, a status change goes back to page 1.
        /// </summary>
        private void UpdateStatus(string newValue)
        {
            // A value of -1, or any text that is not an integer, sets FilterStatus to null, which
            // RefreshTableData treats the same as -1.
            CurPage = 1;
            if (int.TryParse(newValue, out int result) && result != -1)
                FilterStatus = result;
            else
                FilterStatus = null;

            RefreshTableData();

            StateHasChanged();
        }

        // Dropdown columns filtering

        private List<DropdownItem> Items = new List<DropdownItem>
        {
            new DropdownItem { Label = "Name", IsSelected = true, IsDisabled = true },
            new DropdownItem { Label = "EmployeeId", IsSelected = true, IsDisabled = false },
            new DropdownItem { Label = "Company", IsSelected = true, IsDisabled = false },
            new DropdownItem { Label = "Medical Clearance", IsSelected = true, IsDisabled = false },
            new DropdownItem { Label = "Last Test", IsSelected = true, IsDisabled = false },
            new DropdownItem { Label = "Next Due", IsSelected = true, IsDisabled = false },
            new DropdownItem { Label = "Status", IsSelected = true, IsDisabled = false }
        };

        /// <summary>
        /// The dropdown items to display the columns 
        /// </summary>
        private class DropdownItem
        {
            /// <summary>
            /// Label serves as the column key that IsColumnShown checks, as the localization key
            /// for the chooser text, as the CSV header text as written, and, with spaces removed,
            /// as the PersonSummaryModel property read for each CSV cell.
            /// </summary>
            public string Label { get; set; }
            public bool IsSelected { get; set; }
            /// <summary>
            /// A disabled item renders as a greyed checkbox that cannot be unticked; only Name is
            /// disabled.
            /// </summary>
            public bool IsDisabled { get; set; }
        }

        /// <summary>
        /// A row of people data
        /// </summary>
        public class PeopleData
        {
            public string Name;
            public string EmployeeID;
            public string Company;
            public bool MedicalClearance;
            public string LastTest;
            public string NextDue;
            public bool Status;
        }

        /// <summary>
        /// Visibility flags for the column and More dropdowns. Each is toggled by its own button
        /// and cleared when the mouse leaves its group.
        /// </summary>
        private bool ShowDropdownColumn = false;
        private bool ShowDropdownMore = false;

        /// <summary>
        /// Enum for dropdown Options
        /// </summary>
        public enum OnOptionSelectedValues
        {
            DownloadCSV = 1,
            ImportPeople = 2
        }
        /// <summary>
        /// Toggle dropdown column visability
        /// </summary>
        private void ToggleDropdownColumn()
        {
            ShowDropdownColumn = !ShowDropdownColumn;
        }
        /// <summary>
        /// Hide dropdown column
        /// </summary>
        private void HideDropdownColumn()
        {
            ShowDropdownColumn = false;
        }

        /// <summary>
        /// Toggle dropdown more visability
        /// </summary>
        private void ToggleMoreDropdown()
        {
            ShowDropdownMore = !ShowDropdownMore;
        }
        /// <summary>
        /// Hide dropdown more
        /// </summary>
        private void HideMoreDropdown()
        {
            ShowDropdownMore = false;
        }

        /// <summary>
        /// Method to handle when each option is clicked
        /// </summary>
        /// <param name="item">Is the dropdown item selected</param>
        private void OnItemChanged(DropdownItem item)
        {
            // Flips the column, then refilters. The set of people does not change, but TableData
            // is rebuilt, which drops the current sort order.
            item.IsSelected = !item.IsSelected;
            UpdateSelectedItems(item);
            RefreshTableData();
            StateHasChanged();

        }
        /// <summary>
        /// Update selected items
        /// </summary>
        /// <param name="item">Is dropdown item selected</param>
        private void UpdateSelectedItems(DropdownItem item)
        {
            Console.WriteLine("Item seleteced?: " + item.IsSelected.ToString());
            selectedItems = Items.Where(e => e.IsSelected && e.Label != null).Select(f => f.Label).ToList();
            Console.WriteLine("Selected Items: " + selectedItems.Count.ToString());
            StateHasChanged();
        }

        /// <summary>
        /// Check if we want to see the column
        /// </summary>
        /// <param name="searchLabel">The column name we are checking to see if visible</param>
        /// <returns>True for if search label is visable False if not visable</returns>
        private bool IsColumnShown(string searchLabel)
        {
            // A label missing from Items counts as hidden, so any header or cell asked for under
            // such a label is never drawn.
            DropdownItem item = Items.FirstOrDefault(item => item.Label == searchLabel);
            return item != null && item.IsSelected;
        }

        private bool IsCheckboxShown()
        {
            // Simply mirrors the showCheckbox parameter.
            return showCheckbox;
        }
        /// <summary>
        /// Initilized function to display all dropdown items 
        /// by default
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Items belongs to each instance, so every new table starts with all columns shown;
            // unlike the page size, the chooser's state is not stored.
            foreach (var item in Items)
            {
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// Download Data in .csv format
        /// </summary>
        private async Task<bool> DownloadCSVPeople()
        {
            // Exports TableData, meaning every row that passes the current filters, in the current
            // sort order, across all pages.
            string csvContent = GenerateCSV(TableData);

            // GenerateCSV returns an empty string only for a null list. An empty list still yields
            // the header line and goes on to the download.
            if (string.IsNullOrEmpty(csvContent))
            {
                Console.WriteLine("Table Data is Empty cannot download Data");
                return false;
            }

            // Use JSInterop to invoke JavaScript for CSV download
            return await DownloadCsvUsingJSRuntime(csvContent, DownloadCSVFilename);
        }
        /// <summary>
        /// Generate .csv format of table data
        /// </summary>
        /// <param name="TableData">data we want to download</param>
        /// <returns>.csv format</returns>
        private string GenerateCSV(List<PersonSummaryModel> TableData)
        {
            // Handle null TableData
            if (TableData == null)
            {
                return "";
            }

            // Generate CSV content
            var csvContent = new StringBuilder();
            // Adding selected items into csv headers
            csvContent.AppendLine(string.Join(",", Items.Where(item => item.IsSelected && item.Label != null).Select(item => item.Label).ToList()));

            // Iterate over TableData and display data for selected columns
            foreach (var person in TableData)
            {

                // Each row is built from the same selected Items as the header, in Items order.
                var rowValues = Items.Where(item => item.IsSelected && item.Label != null).Select(item =>
                {
                    // The label with spaces removed names the property, so Medical Clearance
                    // becomes MedicalClearance and Next Due becomes NextDue. A label with no
                    // matching public property gives null, and the cell is left empty.
                    var propertie = person.GetType().GetProperty(item.Label.Replace(" ", ""));

                    try
                    {

                        // Status column is an enum, 1 is Up to Date or 0 is Overdue
                        if (item.Label == "Status")
                        {
                            // Status is compared by enum name, so any value other than UpToDate is
                            // written as Overdue.
                            var value = propertie != null ? propertie.GetValue(person).ToString() : "";
                            if (string.IsNullOrEmpty(value))
                            {
                                return "";
                            }
                            else if (value == PersonStatus.UpToDate.ToString())
                            {
                                return "Up to Date";
                            }
                            else
                            {
                                return "Overdue";
                            }

                        }
                        else
                        {
                            // Check if we are on web or local manager
                            if (AppState.EnvironmentType == EnvironmentType.BlazorNative)
                            {
                                // On native builds the value is checked for null before ToString.
                                // Dates use their default culture text and booleans become True or
                                // False.
                                if (propertie != null)
                                {
                                    if (propertie.GetValue(person) != null)
                                        return propertie.GetValue(person).ToString();
                                    else // For next due date is null
                                        return "";
                                }
                            }
                            else
                            {
                                // Here ToString is called directly, so a null value throws, and
                                // the catch below logs the exception and writes an empty cell; the
                                // result is the same as in the native branch.
                                return propertie != null ? propertie.GetValue(person).ToString() : "";
                            }
                            return "";

                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.ToString());
                        return "";
                    }
                });
                // Cells holding commas, quotes or line breaks are quoted. The header and the rows use
                // the same selected-column filter, so each row lines up with the header.
                csvContent.AppendLine(string.Join(",", rowValues.Select(CsvCell)));
            }
            // AppendLine leaves a line break after the last row as well.
            return csvContent.ToString();
        }

        /// <summary>
        /// Quotes a cell only when it holds a comma, quote or line break, doubling inner quotes.
        /// Smith, J becomes "Smith, J", and say "hi" becomes "say ""hi""".
        /// </summary>
        private static string CsvCell(string value)
        {
            // Null passes through as null, which string.Join writes as an empty cell.
            if (value != null && value.IndexOfAny(new[] { ',', '"', '\n', '\r' }) >= 0)
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            return value;
        }
        /// <summary>
        /// Download .csv format to local computer
        /// </summary>
        /// <param name="content">.csv string content</param>
        /// <param name="filename">file name (assigned)</param>
        /// <returns></returns>
        private async Task<bool> DownloadCsvUsingJSRuntime(string content, string filename)
        {
            // Use JSInterop to invoke JavaScript function for CSV download
            return await AppState.jsRuntime.InvokeAsync<bool>("downloadCsv", content, filename);
        }

        /// <summary>
        /// Update current page
        /// </summary>
        /// <param name="curpageNo"></param>
        private void ChangeCurPage(int curpageNo)
        {
            // The value is stored as given; a page past the end shows no rows in BuildRenderTree.
            CurPage = curpageNo;
        }

        /// <summary>
        /// Loads the number of people per page from local storage
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Reading a nullable int lets a missing key come back as null.
            int? result = await localStorage.GetItemAsync<int?>("PeoplePerPage");
            if (result != null)
            {
                peoplePerPage = (int)result;
            }
            else
            {
                //If there is an error getting the parameter from local storage, set it to 10 by default and save it to local storage
                peoplePerPage = 10;
                // The default is written back, so later loads find a stored value.
                await localStorage.SetItemAsync("PeoplePerPage", 10);
            }
        }

        /// <summary>
        /// Refresh the people table
        /// </summary>
        /// <returns></returns>
        protected override Task OnParametersSetAsync()
        {
            // Runs on every parameter update from the parent, so a changed AllTableData is
            // refiltered with the current search, status and date bounds. Any sort order is lost,
            // and CurPage stays as it was.
            RefreshTableData();
            StateHasChanged();

            return base.OnParametersSetAsync();
        }
    }
}
