/*
 * Renders a respirator table in one of two layouts by building the render tree by hand. When
 * ShowArchived is set, it lists AllTableData in its given order with an unarchive button per row.
 * Otherwise it shows a toolbar, sorts the rows by manufacturer then model, and gives each row a
 * checkbox plus edit and archive controls. Every user action is handed to the parent through an
 * EventCallback parameter, and the component never changes the list or the selection itself.
 * Checkbox state and whether the archive button is live both come from SelectedRespirators, which
 * isRespiratorChecked reads on every render.
 */
using Api.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Localization;

namespace BlazorSharedUI.Components;

[Authorize]
public class RespiratorsTable : ComponentBase
{
    /// <summary>
    /// Toolbar callbacks carry no payload. Row callbacks carry the respirator Id, except unarchive,
    /// which receives the whole model.
    /// </summary>
    [Parameter] public EventCallback OnAddRespiratorClicked { get; set; }
    [Parameter] public EventCallback<int> OnEditRespiratorClicked { get; set; }
    [Parameter] public EventCallback<int> OnRespiratorSelectionChanged { get; set; }
    [Parameter] public EventCallback<int> OnArchiveRespiratorClicked { get; set; }
    [Parameter] public EventCallback<SelectRespiratorModel> OnUnArchiveRespiratorClicked { get; set; }
    [Parameter] public EventCallback OnShowArhivedRespiratorsClicked { get; set; }

    [Parameter] public EventCallback OnRespiratorSizesClicked { get; set; }


    /// <summary>
    /// Read directly by both layouts, so it must not be null: the foreach and OrderBy would throw.
    /// Every item also needs a non-null Manufacturer, because Manufacturer.Name is read for each
    /// row and used as the sort key.
    /// </summary>
    [Parameter] public List<SelectRespiratorModel> AllTableData { get; set; }
    /// <summary>
    /// Only RefreshTableData assigns this; BuildRenderTree reads AllTableData instead.
    /// </summary>
    private List<SelectRespiratorModel> TableData { get; set; }

    /// <summary>
    /// Decides which checkboxes render as checked and which rows lose their archive action; null
    /// counts as nothing selected.
    /// </summary>
    [Parameter] public List<SelectRespiratorModel> SelectedRespirators { get; set; } 

    /// <summary>
    /// True switches to the archived layout, which returns early, so neither the toolbar nor the
    /// checkboxes render.
    /// </summary>
    [Parameter] public bool ShowArchived { get; set; } = false;
    /// <summary>
    /// True hides the toolbar buttons and the Edit and Archive columns, leaving only the checkbox
    /// and data columns.
    /// </summary>
    [Parameter] public bool isImporting { get; set; } = false;

    [Parameter] public List<int> SelectedRespiratorIds { get; set; } = new List<int>();

    [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
    [Inject] private IStringLocalizer<RespiratorsTable> Loc { get; set; }
    [Inject] private IAppState AppState { get; set; }
    [Inject] private NavigationManager Nav{ get; set; }

    /// <summary>
    /// Each call site has a fixed sequence number so Blazor's diff can match frames between
    /// renders. Every OpenElement is paired with a CloseElement, and the pairs must stay balanced
    /// when markup is added or removed.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The archived layout uses its own range of sequence numbers, separate from the active
        // layout, so switching modes is diffed as different content.
        if (ShowArchived)
        {
            builder.OpenElement(87, "div");
            builder.AddAttribute(88, "class", "w-100 card radius-8 shadow");
            builder.AddAttribute(89, "style", "min-height: 10rem;");
            builder.OpenElement(90, "table");
            builder.AddAttribute(91, "id", "datatable");
            builder.AddAttribute(92, "position", "sticky");
            builder.AddAttribute(93, "class", "table radius-8 ");
            builder.AddAttribute(94, "style", "width:100%");

            builder.OpenElement(95, "thead");
            builder.AddAttribute(96, "class", "bg-gray-light");
            builder.OpenElement(97, "tr");
            builder.OpenElement(98, "th");
            builder.AddAttribute(99, "class", "exo-600");
            builder.AddContent(100, Loc["Model"].Value);
            builder.CloseElement();
            builder.OpenElement(102, "th");
            builder.AddAttribute(103, "class", "exo-600");
            builder.AddContent(104, Loc["Manufacturer"].Value);
            builder.CloseElement();
            builder.OpenElement(106, "th");
            builder.AddAttribute(107, "class", "exo-600");
            builder.AddContent(108, Loc["Style"].Value);
            builder.CloseElement();
            builder.OpenElement(110, "th");
            builder.AddAttribute(111, "class", "exo-600");
            builder.AddContent(112, Loc["FitFactorPassLevel"].Value);
            builder.CloseElement();
            builder.OpenElement(114, "th");
            builder.AddAttribute(115, "class", "exo-600");
            builder.AddContent(116, Loc["N95"].Value);
            builder.CloseElement();
            builder.OpenElement(118, "th");
            builder.AddAttribute(119, "class", "exo-600");
            builder.AddContent(120, Loc["Unarchive"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(122, "tbody");
            // Archived rows keep the order of AllTableData, while the active layout sorts.
            foreach (var archivedRespirator in AllTableData)
            {
                // The click lambda below captures this per-row local, so each button reports its
                // own row's model.
                var respirator = archivedRespirator;
                builder.OpenElement(123, "tr");
                builder.OpenElement(124, "td");
                builder.AddContent(125, respirator.Model);
                builder.CloseElement();
                builder.OpenElement(127, "td");
                builder.AddContent(128, respirator.Manufacturer.Name);
                builder.CloseElement();
                builder.OpenElement(130, "td");
                builder.AddContent(131, respirator.Style);
                builder.CloseElement();
                builder.OpenElement(133, "td");
                builder.AddContent(134, respirator.FitFactorPassLevel);
                builder.CloseElement();
                builder.OpenElement(136, "td");
                builder.AddContent(137, respirator.N95);
                builder.CloseElement();
                builder.OpenElement(139, "td");
                builder.OpenElement(140, "button");
                builder.AddAttribute(141, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                    async () => await OnUnArchiveRespiratorClicked.InvokeAsync(respirator)));
                builder.AddAttribute(142, "class", "exo-700 pl-3 btn btn-edit");
                builder.AddMarkupContent(143, "<i class=\"fas fa-undo\"></i>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            // Closes the table and then the card div; the return keeps the active layout from
            // rendering after the archived one.
            builder.CloseElement();
            builder.CloseElement();
            return;
        }

        // The toolbar row is always emitted; while importing it is simply empty.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", " col-12 d-flex justify-content-end pb-3");
        if (!isImporting)
        {
            // Sequence numbers 144–147 sit outside both other ranges, so this button's frames
            // never collide with those of the other layout.
            builder.OpenElement(144, "button");
            builder.AddAttribute(145, "class", "exo-700 btn btn-melnelix-secondary mr-3");
            // Wrapping the parent's EventCallback makes the click run the parent's handler and
            // trigger the parent's rerender.
            builder.AddAttribute(146, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnShowArhivedRespiratorsClicked));
            builder.AddContent(147, Loc["ShowArchivedRespirators"].Value);
            builder.CloseElement();
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "class", "exo-700 btn btn-melnelix-secondary mr-3");
            builder.AddAttribute(6, "style", "min-width: 5rem;");
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRespiratorSizesClicked));
            builder.AddContent(8, Loc["RespiratorSizes"].Value);
            builder.CloseElement();
            builder.OpenElement(9, "button");
            builder.AddAttribute(10, "class", "exo-700 btn btn-melnelix-primary");
            builder.AddAttribute(11, "style", "min-width: 5rem;");
            builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddRespiratorClicked));
            builder.AddContent(13, Loc["AddRespirator"].Value);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "w-100 card radius-8 shadow");
        builder.AddAttribute(17, "style", "min-height: 10rem;");
        builder.OpenElement(18, "table");
        builder.AddAttribute(19, "id", "datatable");
        builder.AddAttribute(20, "position", "sticky");
        builder.AddAttribute(21, "class", "table radius-8 ");
        builder.AddAttribute(22, "style", "width:100%");

        builder.OpenElement(23, "thead");
        builder.AddAttribute(24, "class", "bg-gray-light");
        builder.OpenElement(25, "tr");
        // Blank header above the checkbox column.
        builder.AddMarkupContent(26, "<th>&nbsp;</th>");
        builder.OpenElement(27, "th");
        builder.AddAttribute(28, "class", "exo-600");
        builder.AddContent(29, Loc["Model"].Value);
        builder.CloseElement();
        builder.OpenElement(31, "th");
        builder.AddAttribute(32, "class", "exo-600");
        builder.AddContent(33, Loc["Manufacturer"].Value);
        builder.CloseElement();
        builder.OpenElement(35, "th");
        builder.AddAttribute(36, "class", "exo-600");
        builder.AddContent(37, Loc["Style"].Value);
        builder.CloseElement();
        builder.OpenElement(39, "th");
        builder.AddAttribute(40, "class", "exo-600");
        builder.AddContent(41, Loc["FitFactorPassLevel"].Value);
        builder.CloseElement();
        builder.OpenElement(43, "th");
        builder.AddAttribute(44, "class", "exo-600");
        builder.AddContent(45, Loc["N95"].Value);
        builder.CloseElement();
        // These headers are skipped under the same condition as the matching row cells, so header
        // and body columns stay aligned.
        if (!isImporting)
        {
            builder.OpenElement(46, "th");
            builder.AddAttribute(47, "class", "exo-600");
            builder.AddContent(48, Loc["Edit"].Value);
            builder.CloseElement();
            builder.OpenElement(50, "th");
            builder.AddAttribute(51, "class", "exo-600");
            builder.AddContent(52, Loc["Archive"].Value);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(54, "tbody");
        // Sorts by manufacturer name, then by model within a manufacturer, using the default
        // string comparer. Example: (Acme, Z), (Best, B), (Acme, A) becomes (Acme, A), (Acme, Z),
        // (Best, B).
        var sortedRespirators = AllTableData.OrderBy(r => r.Manufacturer.Name).ThenBy(r => r.Model);
        foreach (var sortedRespirator in sortedRespirators)
        {
            var respirator = sortedRespirator;
            builder.OpenElement(55, "tr");
            builder.OpenElement(56, "td");
            builder.OpenElement(57, "input");
            builder.AddAttribute(58, "type", "checkbox");
            // The checked state is recomputed from SelectedRespirators on each render. A tick
            // therefore persists only if the parent adds or removes the respirator there before
            // the next render.
            builder.AddAttribute(59, "checked", isRespiratorChecked(respirator.Id));
            builder.AddAttribute(60, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this,
                () => OnRespiratorSelectionChanged.InvokeAsync(respirator.Id)));
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(62, "td");
            builder.AddContent(63, respirator.Model);
            builder.CloseElement();
            builder.OpenElement(65, "td");
            builder.AddContent(66, respirator.Manufacturer.Name);
            builder.CloseElement();
            builder.OpenElement(68, "td");
            builder.AddContent(69, respirator.Style);
            builder.CloseElement();
            builder.OpenElement(71, "td");
            builder.AddContent(72, respirator.FitFactorPassLevel);
            builder.CloseElement();
            builder.OpenElement(74, "td");
            builder.AddContent(75, respirator.N95);
            builder.CloseElement();
            if (!isImporting)
            {
                builder.OpenElement(76, "td");
                builder.OpenElement(77, "button");
                builder.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                    async () => await OnEditRespiratorClicked.InvokeAsync(respirator.Id)));
                builder.AddAttribute(79, "class", "exo-700 pl-3 btn btn-edit");
                builder.AddMarkupContent(80, "<i class=\"fas fa-pencil-alt\"></i>");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(81, "td");
                // Selected rows get no working archive action; isRespiratorChecked is evaluated
                // again here, with the same answer as for the checkbox.
                if (!isRespiratorChecked(respirator.Id))
                {
                    builder.OpenElement(82, "button");
                    builder.AddAttribute(83, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                        async () => await OnArchiveRespiratorClicked.InvokeAsync(respirator.Id)));
                    builder.AddAttribute(84, "class", "exo-700 pl-3 btn btn-edit");
                    builder.AddMarkupContent(85, "<i class=\"fas fa-trash\"></i>");
                    builder.CloseElement();
                }
                else
                {
                    // Static markup with no click handler, shown greyed so the column keeps the
                    // same layout.
                    builder.AddMarkupContent(86, "<button class=\"exo-700 pl-3 btn btn-edit \"><i class=\"fas fa-trash \" style=\"color:darkgrey\"></i></button>");
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Assigns the same list reference, not a copy, then requests a rerender. That rerender reads
    /// AllTableData again.
    /// </summary>
    public void RefreshTableData()
    {
        TableData = AllTableData;
        StateHasChanged();
    }

    /// <summary>
    /// Linear scan of SelectedRespirators by Id, run up to twice per row while rendering. With
    /// selected Ids [3, 7], id 7 gives true and id 5 gives false; a null list gives false, and
    /// duplicate entries change nothing.
    /// </summary>
    private bool isRespiratorChecked (int id) {
        bool isSelected = false;
        if (SelectedRespirators != null) {
            var selectedRespirator = SelectedRespirators.Where(p => p.Id == id).FirstOrDefault();
            if (selectedRespirator != null) {
                isSelected = true;
            }
        }
        return isSelected;
    }
}
