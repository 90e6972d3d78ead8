/*
 * A settings page that lists the organization's selectable respirators in a RespiratorsTable. It
 * lets the user toggle which ones are selected, and add, edit or archive respirators, manage sizes
 * or view archived ones through modals. Organization settings come from AppState through GetModel;
 * the selectable list feeds the table, while SelectedRespirators and SelectedRespiratorIds mirror
 * the model's selection. Handlers that change respirator data reload the settings and rebuild the
 * table list before calling StateHasChanged. A selection toggle rebuilds the selection and saves
 * it to the server straight away through AutoSaveChanges.
 */
#pragma warning disable 1591

namespace BlazorSharedUI.Pages.Settings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Blazored.LocalStorage;
    using Blazored.Modal;
    using Blazored.Modal.Services;
    using BlazorSharedUI;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Authorization;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Routing;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.Extensions.Configuration;
    using Microsoft.JSInterop;
    using Api.Client;
    using Api.Client.Factories;
    using BlazorSharedUI.Components;
    using BlazorSharedUI.Shared;
    using Microsoft.Extensions.Localization;
    using Serilog;

    [Authorize]
    [Route("/settings/respirators")]
    public class Respirators : ComponentBase
    {
        /// <summary>
        /// Cascaded from an enclosing modal provider; every handler calls Show on it directly.
        /// </summary>
        [CascadingParameter] public IModalService? Modal { get; set; }
        /// <summary>
        /// The getter asks the factory for a client on each access rather than storing one.
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();
        /// <summary>
        /// Create variable for the logger and use static logger method to create an instance Respirators class
        /// </summary>
        private static readonly ILogger logger = Log.ForContext<Respirators>();
        [Inject] private ILocalStorageService localStorage { get; set; }
        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private BaseClientFactory ClientFactory { get; set; }
        [Inject] private IAppState AppState { get; set; }
        [Inject] private IStringLocalizer<Respirators> Loc { get; set; }
        [Inject] NavigationManager Nav { get; set; }

        // VARIABLES
        protected ManageOrganization? Model;
        /// <summary>
        /// Full list passed to the table as AllTableData; each reload replaces it with a new list
        /// built from Model.SelectableRespirators.
        /// </summary>
        private List<SelectRespiratorModel> respirators = new();
        /// <summary>
        /// Source of truth for the selection: RespiratorSelectionChanged toggles ids here and
        /// rebuilds SelectedRespirators from them in this list's order.
        /// </summary>
        public List<int> SelectedRespiratorIds { get; set; } = new();
        public List<SelectRespiratorModel> SelectedRespirators { get; set; } = new();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "p-5");
            builder.OpenElement(2, "h1");
            builder.AddContent(3, Loc["Respirators"].Value);
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "mb-4");
            builder.OpenComponent<RespiratorsTable>(7);
            builder.AddAttribute(8, "SelectedRespirators", SelectedRespirators);
            builder.AddAttribute(9, "SelectedRespiratorIds", SelectedRespiratorIds);
            // The table reports user actions through these callbacks; the int-typed ones carry the
            // respirator id.
            builder.AddAttribute(10, "OnAddRespiratorClicked", EventCallback.Factory.Create(this, OpenCreateRespiratorModal));
            builder.AddAttribute(11, "OnRespiratorSizesClicked", EventCallback.Factory.Create(this, OpenRespiratorSizeModal));
            builder.AddAttribute(12, "OnEditRespiratorClicked", EventCallback.Factory.Create<int>(this, OpenEditRespiratorModal));
            builder.AddAttribute(13, "OnRespiratorSelectionChanged", EventCallback.Factory.Create<int>(this, RespiratorSelectionChanged));
            builder.AddAttribute(14, "OnArchiveRespiratorClicked", EventCallback.Factory.Create<int>(this, SoftDeleteRespirator));
            builder.AddAttribute(15, "OnShowArhivedRespiratorsClicked", EventCallback.Factory.Create(this, OpenArchivedRespiratorsModal));
            builder.AddAttribute(16, "AllTableData", respirators);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs on first render and on every parameter change. SelectedRespiratorIds is cleared and
        /// refilled here on each run.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {

            // Settings are loaded first so the selection lists below reflect the server's current
            // state.
            Model = await GetModel();

            // If GetModel returns null, the selection is left empty.
            SelectedRespirators = Model?.SelectedRespirators.ToList() ?? new();
            // Cleared in place rather than replaced, so the same list instance handed to the table
            // is refilled; for example, a selection of respirators 3 and 5 leaves exactly ids 3
            // and 5.
            SelectedRespiratorIds.Clear();
            foreach(var respirator in SelectedRespirators)
            {
                SelectedRespiratorIds.Add(respirator.Id);
            }

            logger.Information("Loading Page");
            await AppState.GetUserInfoIfNull();
            // If Model is null, reading SelectableRespirators throws; the catch logs the message
            // at debug level, and respirators keeps its previous contents.
            try
            {
                respirators = Model.SelectableRespirators.ToList();
            }
            catch (Exception e)
            {
                logger.Debug(e.Message);
            }
            logger.Information("Loaded Page");

            logger.Information($"Respirators Count: {respirators.Count}");
        }

        /// <summary>
        /// Declared async void and wrapped as a plain callback, so the caller sees it finish at the
        /// first await; the explicit StateHasChanged at the end re-renders after the reload.
        /// </summary>
        private async void OpenCreateRespiratorModal()
        {
            var parameters = new ModalParameters();
            var options = new ModalOptions()
            {
                DisableBackgroundCancel = true,
                HideCloseButton = true,
                Position = ModalPosition.MiddleCenter,
            };
            // Opened with no parameters here; OpenEditRespiratorModal opens the same modal type
            // but passes the loaded respirator as respirator_.
            var modal = Modal.Show<CreateRespiratorModal>("", parameters, options);


            var result = await modal.Result;
            // Only a confirmed modal triggers a reload of settings and the table list; a cancelled
            // one just re-renders.
            if (!result.Cancelled)
            {
                Model = await GetModel();
                try
                {
                    respirators = Model.SelectableRespirators.ToList();
                }
                catch (Exception e)
                {
                    logger.Debug(e.Message);
                }
            }

            StateHasChanged();
        }

        private async void OpenRespiratorSizeModal()
        {
            var parameters = new ModalParameters();
            var options = new ModalOptions()
            {
                DisableBackgroundCancel = true,
                HideCloseButton = true,
                Size = ModalSize.Large,
                Position = ModalPosition.MiddleCenter,
            };
            var modal = Modal.Show<RespiratorSizesModal>("", parameters, options);

            var result = await modal.Result;

            
        }

        private async Task OpenEditRespiratorModal(int id)
        {
            var options = new ModalOptions()
            {
                DisableBackgroundCancel = true,
                HideCloseButton = true,
                Position = ModalPosition.MiddleCenter,
            };
            RespiratorModel respirator;
            try
            {
                // The respirator is fetched before the modal opens; if the call throws, the error
                // is logged and no modal is shown.
                respirator = await ApiClient.Respirator_GetAsync(id);

            } 
            catch(Exception e)
            {
                logger.Debug(e.Message);
                return;
            }

            var parameters = new ModalParameters();
            // The key is matched by name to a parameter on CreateRespiratorModal, so it must keep
            // this exact spelling.
            parameters.Add("respirator_",respirator);

            var modal = Modal.Show<CreateRespiratorModal>("",parameters, options);

            var result = await modal.Result;

            if (!result.Cancelled)
            {
                Model = await GetModel();
                try
                {
                    respirators = Model.SelectableRespirators.ToList();
                }
                catch (Exception e)
                {
                    logger.Debug(e.Message);
                }
            }

            StateHasChanged();
        }

        private async void OpenArchivedRespiratorsModal()
        {
            var parameters = new ModalParameters();
            var options = new ModalOptions()
            {
                Size = ModalSize.ExtraLarge,
                HideCloseButton = true,
                Position = ModalPosition.MiddleCenter,
            };
            var modal = Modal.Show<ArchivedRespiratorsModal>("", parameters, options);

            var result = await modal.Result;

            // Unlike the create and edit handlers, this reload runs whatever the modal result was.
            Model = await GetModel();
            try
            {
                respirators = Model.SelectableRespirators.ToList();
            }
            catch (Exception e)
            {
                logger.Debug(e.Message);
            }


            StateHasChanged();
        }


        /// <summary>
        /// Ensures user info is loaded before AppState is asked for organization settings, which
        /// may come back null.
        /// </summary>
        private async Task<ManageOrganization?> GetModel()
        {
            await AppState.GetUserInfoIfNull();

            return await AppState.GetOrganizationSettings();
        }

        private async Task RespiratorSelectionChanged(int id)
        {
            // Toggle: an id already present is removed, otherwise it is added; for example, ids
            // {2, 4} toggled with 4 become {2}.
            if (SelectedRespiratorIds.Contains(id))
            {
                SelectedRespiratorIds.Remove(id);
            }
            else
            {
                SelectedRespiratorIds.Add(id);
            }

            // Without loaded settings, only the id list changes; nothing is rebuilt or saved.
            if (Model != null)
            {
                // This local list shadows the field of the same name, so the table's full list is
                // left untouched.
                List<SelectRespiratorModel>? respirators = new();
                // Rebuilds the selection in id-list order, skipping ids not found in
                // SelectableRespirators; for example, ids {4, 9} with only 4 selectable yield one
                // respirator.
                foreach (var respiratorId in SelectedRespiratorIds)
                {
                    var respiratorToAdd = Model.SelectableRespirators.Where(p => p.Id == respiratorId).FirstOrDefault();
                    if (respiratorToAdd != null)
                    {
                        respirators.Add(respiratorToAdd);
                    }
                }

                // The model and the page field get the same list, so the saved payload and the
                // table's selection agree.
                Model.SelectedRespirators = respirators;
                SelectedRespirators = respirators;
                await AutoSaveChanges();
            }
        }
        private async Task AutoSaveChanges()
        {
            // Re-renders only when the update reports success.
            if (await UpdateOrganizationSettings())
            {
                StateHasChanged();

            }
        }

        private async Task<bool> UpdateOrganizationSettings()
        {
            bool result = false;

            try
            {
                // On success, Model is replaced by the server's response, so later toggles start
                // from what was saved; on failure, Model keeps the local edit and false is
                // returned.
                Model = await ApiClient.Settings_UpdateOrganizationSettingsAsync(Model);
                result = true;
            }
            catch (Exception e)
            {
                logger.Debug(e.Message);
            }

            return result;
        }

        /// <summary>
        /// Archives only after confirmation. If the archive call fails, it is logged and the list
        /// is not refreshed.
        /// </summary>
        private async void SoftDeleteRespirator(int id)
        {
            var parameters = new ModalParameters();
            parameters.Add("Title", Loc["ConfirmDeleteTitle"].Value);
            parameters.Add("Body", Loc["ConfirmDeleteBody"].Value);
            parameters.Add("CancelButtonText", SharedLoc["Cancel"].Value);
            parameters.Add("ConfirmButtonText", SharedLoc["Confirm"].Value);
            var options = new ModalOptions()
            {
                HideCloseButton = true,
                Position = ModalPosition.BottomCenter,
            };

            var modal = Modal.Show<ConfirmModal>("", parameters, options);


            var result = await modal.Result;
            if (!result.Cancelled)
            {
                try
                {
                    await ApiClient.Respirator_ArchiveRespiratorAsync(id);
                }
                catch (Exception e)
                {
                    logger.Debug(e.Message);
                    return;
                }
                // After a successful archive, the settings are reloaded so the table shows the
                // server's list.
                Model = await GetModel();
                try
                {
                    respirators = Model.SelectableRespirators.ToList();
                }
                catch (Exception e)
                {
                    logger.Debug(e.Message);
                }
                StateHasChanged();
            }
        }
    }
}
