/*
 * Lists the organization's protocols in a table and lets the user create, view, edit, archive and
 * select them. OnParametersSetAsync loads organization settings through AppState into Model, seeds
 * SelectedProtocolIds from Model.SelectedProtocols and fills protocols from the API. The table's
 * view, edit and create actions go through ProtocolModal, and archive goes through a confirm
 * dialog; after a non-cancelled dialog both reload Model and the protocol list. Toggling a
 * selection rebuilds Model.SelectedProtocols from the ids and the current list, then sends the
 * whole settings model back to the API at once.
 */
using Api.Client;
using Api.Client.Factories;
using Blazored.Modal;
using Blazored.Modal.Services;
using BlazorSharedUI.Components;
using BlazorSharedUI.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;
using Blazored.LocalStorage;
using Serilog;

namespace BlazorSharedUI.Pages.Settings;

[Authorize]
[Route("/settings/customprotocols")]
public partial class CustomProtocols : ComponentBase
{
    /// <summary>
    /// Records caught API failures at Debug level and page-load progress at Information level.
    /// </summary>
    static readonly private ILogger logger = Log.ForContext<Respirators>();
    [Inject]
    private ILocalStorageService localStorage { get; set; } = default!;
    [Inject]
    private IJSRuntime JSRuntime { get; set; } = default!;

    [Inject]
    private BaseClientFactory ClientFactory { get; set; } = default!;
    protected IClient ApiClient => ClientFactory.GetClient();
    [Inject]
    private IAppState AppState { get; set; } = default!;
    [Inject]
    private AuthenticationStateProvider AuthenticationStateProvider { get; set; } = default!;
    [Inject]
    private IStringLocalizer<SharedResource> SharedLoc { get; set; } = default!;
    [Inject]
    private IStringLocalizer<CustomProtocols> Loc { get; set; } = default!;
    [CascadingParameter]
    public IModalService Modal { get; set; } = default!;
    [Inject]
    private NavigationManager Nav { get; set; } = default!;
    /// <summary>
    /// The table receives this exact list instance. OnParametersSetAsync clears and refills it in
    /// place, while the modal and delete paths replace it with a new list.
    /// </summary>
    private List<ProtocolModel> protocols = new List<ProtocolModel>();
    /// <summary>
    /// Organization settings that selection changes write into and send back to the API;
    /// CustomProtocolSelectionChanged checks it for null before saving.
    /// </summary>
    protected ManageOrganization Model = default!;
    /// <summary>
    /// Works as a toggle set: the Contains check in CustomProtocolSelectionChanged keeps each id in
    /// it at most once.
    /// </summary>
    public List<int> SelectedProtocolIds { get; set; } = new();
    /// <summary>
    /// Passed to the table. It starts empty and is assigned only in CustomProtocolSelectionChanged.
    /// </summary>
    public List<SelectProtocolModel> SelectedProtocol { get; set; } = new();

    /// <summary>
    /// Hand-built render tree; the sequence numbers are fixed literals that the diff uses to match
    /// frames between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "p-5");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "title-container");
        builder.OpenElement(4, "h1");
        builder.AddContent(5, Loc["Protocols"].Value);
        builder.CloseElement();
        builder.OpenElement(7, "button");
        builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenCreateCustomProtocolModal));
        builder.AddAttribute(9, "class", "ml-3 exo-700 btn btn-melnelix-primary action-button");
        builder.AddAttribute(10, "style", "");
        builder.AddContent(11, Loc["CreateProtocol"].Value);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "my-4");
        builder.OpenComponent<CustomProtocolsTable>(15);
        // The table gets the current list references; when protocols is replaced, the next render
        // passes the new instance.
        builder.AddAttribute(16, "AllTableData", (object)protocols);
        builder.AddAttribute(17, "SelectedProtocols", (object)SelectedProtocol);
        builder.AddAttribute(18, "OnViewCustomProtocolClicked", EventCallback.Factory.Create<int>(this, OpenViewProtocolModal));
        builder.AddAttribute(19, "OnEditCustomProtocolClicked", EventCallback.Factory.Create<int>(this, OpenEditCustomProtocolModal));
        builder.AddAttribute(20, "OnArchiveCustomProtocolClicked", EventCallback.Factory.Create<ProtocolModel>(this, DeleteCustomProtocol));
        builder.AddAttribute(21, "OnProtocolSelectionChanged", EventCallback.Factory.Create<int>(this, CustomProtocolSelectionChanged));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(23, "<style>\r\n    .title-container {\r\n        display: flex;\r\n        justify-content: space-between;\r\n        align-items: center;\r\n        padding: 0 10px;\r\n    }\r\n\r\n</style>");
    }

    /// <summary>
    /// This clears SelectedProtocolIds and protocols before filling them, so each parameter
    /// set rebuilds them from the loaded data.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        Model = await GetModel();
        SelectedProtocolIds.Clear();
        // A null Model gives an empty loop, so SelectedProtocolIds ends up empty.
        foreach (var protocol in Model?.SelectedProtocols ?? new List<SelectProtocolModel>())
        {
            SelectedProtocolIds.Add(protocol.Id);
        }

        // Loaded after the ids so both reflect the same parameter set; an API failure here is not
        // caught and ends the method.
        var protocolList = await GetProtocolModelList();

        protocols.Clear();
        foreach (var protocol in protocolList)
        {
            protocols.Add(protocol);
        }

        logger.Information("Loading Page");
        await AppState.GetUserInfoIfNull();
        logger.Information("Loaded Page");
        logger.Information($"Protocols Count: {protocols.Count}");
        
    }

    /// <summary>
    /// Materializes the API result into a new list on each call.
    /// </summary>
    private async Task<List<ProtocolModel>> GetProtocolModelList()
    {
        var protocolList = await ApiClient.Protocol_ListByOrgIdAsync();

        return protocolList.ToList();
    }

    /// <summary>
    /// A null id opens a blank ProtocolModel for creation; otherwise the protocol is fetched first.
    /// The parameter keys must match the modal's parameter names. A failed list reload keeps the
    /// previous list, and the method re-renders in every case.
    /// </summary>
    private async Task ProtocolModal(int? id, bool isEdit)
    {
        var options = new ModalOptions()
        {
            HideCloseButton = true,
            Size = ModalSize.ExtraLarge,
            Position = ModalPosition.TopCenter
        };

        ProtocolModel protocol_ = id.HasValue ? await ApiClient.Protocol_GetAsync(id.Value) : new ProtocolModel();

        var parameters = new ModalParameters();
        parameters.Add("protocol_", protocol_);
        parameters.Add("isEdit", isEdit);
        parameters.Add("protocolModels", protocols);

        var result = await Modal.Show<CreateCustomProtocolModal>(string.Empty, parameters, options).Result;
        if (!result.Cancelled)
        {
            Model = await GetModel();
            try
            {
                protocols = await GetProtocolModelList();
            }
            catch (Exception ex)
            {
                logger.Debug(ex.Message);
            }
        }

        StateHasChanged();
    }

    private async Task OpenViewProtocolModal(int id)
    {
        await ProtocolModal(id, false);
    }
    private async Task OpenEditCustomProtocolModal(int id)
    {
        await ProtocolModal(id, true);
    }
    private async Task OpenCreateCustomProtocolModal()
    {
        // For int? the default is null, so ProtocolModal takes the create path.
        await ProtocolModal(default, true);
    }
    /// <summary>
    /// Asks for confirmation using localized title, body and button texts; cancelling changes
    /// nothing but still re-renders.
    /// </summary>
    private async Task DeleteCustomProtocol(ProtocolModel protocol)
    {
        var parameters = new ModalParameters();
        parameters.Add("Title", Loc["ConfirmDeleteTitle"].Value);
        parameters.Add("Body", Loc["ConfirmDeleteBody"].Value);
        parameters.Add("CancelButtonText", SharedLoc["Cancel"].Value);
        parameters.Add("ConfirmButtonText", SharedLoc["Confirm"].Value);

        var options = new ModalOptions()
        {
            HideCloseButton = true,
            Position = ModalPosition.MiddleCenter
        };

        var result = await Modal.Show<ConfirmModal>(string.Empty, parameters, options).Result;

        if (!result.Cancelled)
        {
            Model = await GetModel();
            // A failing delete is logged and skips the list reload.
            try
            {
                await ApiClient.Protocol_SoftDeleteAsync(protocol);
                protocols = await GetProtocolModelList();
            }
            catch (Exception ex)
            {
                logger.Debug(ex.Message);
            }
        }
        StateHasChanged();
    }

    /// <summary>
    /// Makes sure user info is loaded before asking AppState for organization settings.
    /// </summary>
    private async Task<ManageOrganization> GetModel()
    {
        await AppState.GetUserInfoIfNull();
        return await AppState.GetOrganizationSettings();
    }

    /// <summary>
    /// Flips one id, for example [3, 5] with 5 clicked gives [3], and with 7 clicked gives [3, 7].
    /// The new selection list follows the order of SelectedProtocolIds.
    /// </summary>
    private async Task CustomProtocolSelectionChanged(int id)
    {
        if (SelectedProtocolIds.Contains(id))
        {
            SelectedProtocolIds.Remove(id);
        }
        else
        {
            SelectedProtocolIds.Add(id);
        }

        if(Model != null)
        {
            var selectedProtocols = new List<SelectProtocolModel>();
            foreach(var protocolId in SelectedProtocolIds)
            {
                // An id not found in protocols is left out of the saved list but stays in
                // SelectedProtocolIds.
                var protocol = protocols.Where(p => p.Id == protocolId).FirstOrDefault();
                if(protocol != null)
                {
                    var selectedProtocol = new SelectProtocolModel();
                    selectedProtocol.Name = protocol.Name;
                    selectedProtocol.Id = protocol.Id;
                    selectedProtocols.Add(selectedProtocol);
                }
            }
            Model.SelectedProtocols = selectedProtocols;
            SelectedProtocol = selectedProtocols;
            
            // Each toggle saves straight away; there is no separate save step.
            await AutoSaveChanges();
        }
    }

    /// <summary>
    /// Re-renders only when the update succeeds; a failure leaves the page as it is.
    /// </summary>
    private async Task AutoSaveChanges()
    {
        var result = await UpdateOrganizationSettings();

        if (result)
        {
            StateHasChanged();
        }
    }

    /// <summary>
    /// On success Model is replaced with the object the API returns. Any exception is logged and
    /// turned into false.
    /// </summary>
    private async Task<bool> UpdateOrganizationSettings()
    {
        var result = false;

        try
        {
            Model = await ApiClient.Settings_UpdateOrganizationSettingsAsync(Model);

            result = true;
        }
        catch (Exception ex)
        {
            logger.Debug(ex.Message);
        }
        return result;
    }
}
