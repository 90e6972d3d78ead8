/*
 * Shows a selectable people table inside a Blazored modal and closes with the chosen person's id.
 * Every parameter set reloads the summary list from the API into PeopleData, which feeds the
 * PeopleTable. Selecting or opening a row stores the id and closes at once as Ok, while Done
 * closes with whatever id is stored, possibly null. Creating a person opens a nested
 * ManagePersonModal behind an overlay, and its result either reloads the list or selects the new
 * id. A JavaScript table setup runs once, after rendering.
 */
using Api.Client;
using Api.Client.Factories;
using Blazored.Modal;
using Blazored.Modal.Services;
using BlazorSharedUI.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Serilog;

namespace BlazorSharedUI.Shared;

[Authorize]
public class AddPeopleModal : ComponentBase
{
    private static readonly ILogger logger = Log.ForContext<AddPeopleModal>();

    protected IClient ApiClient => ClientFactory.GetClient();
    [CascadingParameter]
    BlazoredModalInstance? BlazoredModal { get; set; }
    [CascadingParameter]
    public IModalService Modal { get; set; } = default!;
    /// <summary>
    /// Although declared as a cascading parameter, this flag is set locally. It is cleared in
    /// OnInitialized, raised while the nested modal is open and cleared when that modal ends. Its
    /// only effect is to control the overlay markup.
    /// </summary>
    [CascadingParameter]
    public bool isAddPersonModalShowing { get; set; }
    [Inject]
    private IJSRuntime JSRuntime { get; set; } = default!;

    [Parameter]
    public List<PersonSummaryModel>? PeopleData { get; set; }
    /// <summary>
    /// Not a parameter: it holds the current selection, null when none, and is exactly what Confirm
    /// returns as the result data.
    /// </summary>
    public int? SelectedPersonId { get; set; }

    [Inject]
    private IStringLocalizer<SharedResource> SharedLoc { get; set; } = default!;
    [Inject]
    private BaseClientFactory ClientFactory { get; set; } = default!;
    [Inject]
    private IStringLocalizer<AddPeopleModal> Loc { get; set; } = default!;
    private bool tablesInitialized;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container-fluid");
        builder.OpenElement(2, "h2");
        builder.AddAttribute(3, "class");
        builder.AddContent(4, Loc["Modal Title"]);
        builder.CloseElement();

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "ml-1 mr-2");
        builder.OpenComponent<PeopleTable>(8);
        builder.AddAttribute(9, "AllTableData", PeopleData);
        builder.AddAttribute(10, "SelectedPersonId", SelectedPersonId);
        builder.AddAttribute(11, "HideEditButton", true);
        builder.AddAttribute(12, "HideFitTestCardButton", true);
        builder.AddAttribute(13, "HideRemindersButton", true);
        builder.AddAttribute(14, "ShowSelectButton", true);
        // Both the details click and the select click store the id and close immediately, so one
        // click on either finishes the dialog.
        builder.AddAttribute(15, "OnPersonDetailsClicked", EventCallback.Factory.Create<int>(this, ConfirmSelectPerson));
        builder.AddAttribute(16, "OnPersonSelected", EventCallback.Factory.Create<int>(this, SelectPerson));
        // Deselect ignores the id it receives and clears the selection, so a following Done
        // returns null.
        builder.AddAttribute(17, "OnPersonDeselected", EventCallback.Factory.Create<int>(this, DeselectPerson));
        builder.AddAttribute(18, "OnCreatePersonClicked", EventCallback.Factory.Create(this, CreatePersonClicked));
        builder.AddAttribute(19, "showColumn", false);
        builder.AddAttribute(20, "showMore", false);
        builder.AddAttribute(21, "showStatus", false);
        builder.CloseComponent();

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "d-flex justify-content-end");
        builder.OpenElement(25, "button");
        builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddAttribute(27, "class", "exo-700 btn btn-melnelix-default");
        builder.AddContent(28, SharedLoc["Cancel"]);
        builder.CloseElement();
        builder.OpenElement(30, "button");
        builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
        builder.AddAttribute(32, "class", "exo-700 btn btn-melnelix-primary ml-3");
        builder.AddContent(33, SharedLoc["Done"]);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        if (isAddPersonModalShowing)
        {
            builder.AddMarkupContent(34, "<div class=\"modal-overlay\"></div>");
        }
        // The overlay style block is emitted on every render, whether or not the overlay div is
        // present.
        builder.AddMarkupContent(35, "<style>\r\n    .modal-overlay {\r\n        position: fixed;\r\n        top: 0;\r\n        left: 0;\r\n        width: 100%;\r\n        height: 100%;\r\n        display: flex;\r\n        justify-content: center;\r\n        align-items: center;\r\n        background-color: rgba(0, 0, 0, 0.75); \r\n    }\r\n</style>");
    }

    protected override void OnInitialized()
    {
        isAddPersonModalShowing = false;
    }

    private async void ConfirmSelectPerson(int id)
    {
        SelectedPersonId = id;
        await Confirm();
    }

    private async void SelectPerson(int id)
    {
        SelectedPersonId = id;
        await Confirm();
    }
    private void DeselectPerson()
    {
        SelectedPersonId = null;
    }
    private async Task Cancel()
    {
        await BlazoredModal!.CancelAsync();
    }
    private async Task Confirm()
    {
        await BlazoredModal!.CloseAsync(ModalResult.Ok(SelectedPersonId));
    }
    private async Task CreatePersonClicked()
    {
        var modalOptions = new ModalOptions
        {
            Position = Blazored.Modal.ModalPosition.Custom,
            PositionCustomClass = "custom-modal-position"
        };

        // The nested modal gets an empty title and a custom position class. The overlay flag is
        // raised right after showing it and takes effect when this handler yields at the await
        // below.
        var modalToShow = Modal.Show<ManagePersonModal>("", modalOptions);
        isAddPersonModalShowing = true;
        var personModal = await modalToShow.Result;
        if (!personModal.Cancelled)
        {
            try
            {
                // A non-cancelled result is read as a nullable int. Null means no id came back, so
                // the list is refetched to include any new person. A value selects that person and
                // closes this modal as well. A Data value of any other type throws here and is
                // only logged.
                var id = (int?)personModal.Data;
                if (id == null)
                {
                    var items = await ApiClient.Person_GetSummaryAsync();
                    PeopleData = items.ToList();
                }
                else
                {
                    ConfirmSelectPerson(id!.Value);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, ex.Message);
                Console.WriteLine(ex.Message);

            }
        }
        // Reached after a cancel, a success or a caught error, so the overlay is removed and the
        // table re-rendered in each of those cases.
        isAddPersonModalShowing= false;
        StateHasChanged();
    }


    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The flag, not firstRender, gates the call, so initDataTables runs once per instance
        // after it first succeeds. If the call throws, the flag stays false and the next render
        // tries again.
        if (!tablesInitialized)
        {
            await JSRuntime.InvokeVoidAsync("initDataTables");
            tablesInitialized = true;
        }
    }
    protected override async Task OnParametersSetAsync()
    {
        try
        {
            // Runs on every parameter update and replaces any PeopleData the caller supplied with
            // the fetched list. On failure the error is logged at Debug level and PeopleData keeps
            // its previous value.
            var items = await ApiClient.Person_GetSummaryAsync();
            PeopleData = items.ToList();
        }
        catch (Exception ex)
        {
            logger.Debug(ex.Message);
        }
    }
  
}
