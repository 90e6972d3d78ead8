/*
 * Backs an authorized organization settings page. On load it fetches the organization settings
 * model, the custom fields and all regions, then runs the finish-setup check and reads the
 * signature flags. The shared Model is edited in place by the region, protocol and respirator
 * multiselect handlers, each of which autosaves it through the API and then replaces it with the
 * server's response. Modals come from the cascaded IModalService, and after a confirmed modal the
 * affected data is fetched again. Multiselect controls are refreshed through the JavaScript
 * function rebuildMultiselect, called with the control's element id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Blazored.Modal;
using Blazored.Modal.Services;
using Api.Client;
using Api.Client.Factories;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Serilog;
using BlazorSharedUI.Shared;
using BlazorSharedUI.Components;
using BlazorSharedUI.Pages.Settings;
using Microsoft.JSInterop;

namespace BlazorSharedUI.Pages.Settings
{
    [Authorize]
    public partial class OrganizationSettings
        : ComponentBase
    {
        /// <summary>
        /// Static, so every instance shares one logger, tagged with this component's type through
        /// Serilog's ForContext.
        /// </summary>
        private static readonly ILogger logger = Log.ForContext<OrganizationSettings>();
        [Inject] private ILocalStorageService localStorage { get; set; }
        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        [Inject] private BaseClientFactory ClientFactory { get; set; }
        [Inject] private IStringLocalizer<OrganizationSettings> Loc { get; set; }
        [Inject] private IAppState AppState { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }


        /// <summary>
        /// Stays true until OnInitializedAsync has loaded the model, custom fields and regions.
        /// </summary>
        private bool PageLoading = true;

        /// <summary>
        /// Every read calls GetClient again, and nothing is cached in this class.
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();

        [CascadingParameter] public IModalService Modal { get; set; }

        /// <summary>
        /// Stays null until GetModel completes, so handlers check it before use. It is replaced
        /// after each successful save, after a sub-organization is created and after a respirator
        /// is created.
        /// </summary>
        protected ManageOrganization Model;
        /// <summary>
        /// Region ids are resolved against this full list, while protocol and respirator ids are
        /// resolved against lists held on Model.
        /// </summary>
        protected List<SelectRegionModel> AllRegions = new List<SelectRegionModel>();
        protected List<ManageFieldModel> CustomFields = new List<ManageFieldModel>();
        private IBrowserFile LogoFileUploaded;

        private int LogoPreviewWidth = 80;
        private int LogoPreviewHeight = 80;

        /// <summary>
        /// Element ids of the three multiselect controls. The protocol and respirator ids are
        /// passed to rebuildMultiselect after their option lists may have changed.
        /// </summary>
        private string regionsId = "region-select";
        private string protocolsId = "protocol-select";
        private string respiratorsId = "respirator-select";

        public int currentuserid { get; set; }
        public bool showEmployeeSignature { get; set; }
        public bool showOperatorSignature { get; set; }
        /// <summary>
        /// Set from the server in OpenFinishSetUp, after the finished state has been updated.
        /// </summary>
        private bool isFinishedSetUp = false;
        /// <summary>
        /// Set true only by ChangeOrgName, and cleared by SaveChangesOrgName and Cancel.
        /// </summary>
        public bool isChangingOrgName = false;
        /// <summary>
        /// Reads both flags from AppState, operator first. OnInitializedAsync makes the same two
        /// reads inline.
        /// </summary>
        private async Task getSignatureSettings()
        {
            showOperatorSignature = await AppState.getOperatorSignatureSetting();
            showEmployeeSignature = await AppState.getEmployeeSignatureSetting();
        }

        /// <summary>
        /// The local flag is flipped first and then persisted. Because the method is async void,
        /// the caller does not wait for the save.
        /// </summary>
        private async void UpdateOperatorSignatureSettings()
        {
            showOperatorSignature = !showOperatorSignature;
            await AppState.setOperatorSignatureSetting(showOperatorSignature);
        }

        private async void UpdateEmployeeSignatureSettings()
        {
            showEmployeeSignature = !showEmployeeSignature;
            await AppState.setEmployeeSignatureSetting(showEmployeeSignature);
        }
        /// <summary>
        /// Loading happens in order: model, custom fields, regions, then the loading flag is
        /// cleared. OpenFinishSetUp is async void and is not awaited, so its modal may appear while
        /// the signature and comfort-assessment steps are still running.
        /// </summary>
        protected async override Task OnInitializedAsync()
        {
            Model = await GetModel();

            // New fields are appended to CustomFields, which starts empty for each component
            // instance.
            var customFields = await ApiClient.CustomField_GetAsync();
            foreach(var field in customFields)
            {
                CustomFields.Add(field);
            }

            var regions = await ApiClient.Region_ListAsync();
            AllRegions = regions.ToList();

            PageLoading = false;
            OpenFinishSetUp();
            await AppState.GetUserInfoIfNull();

            showOperatorSignature = await AppState.getOperatorSignatureSetting();
            showEmployeeSignature = await AppState.getEmployeeSignatureSetting();

            await AppState.setHasComfortAssessment();
        }

        /// <summary>
        /// User info is loaded if absent before AppState is asked for the organization settings.
        /// </summary>
        private async Task<ManageOrganization> GetModel()
        {
            await AppState.GetUserInfoIfNull();
            return await AppState.GetOrganizationSettings();
        }

        /// <summary>
        /// Re-renders only when the save succeeds. On failure the error has already been logged and
        /// Model keeps its local edits.
        /// </summary>
        private async Task AutoSaveChanges()
        {
            var success = await UpdateOrganizationSettings();
            if(success)
            {
                StateHasChanged();
            }
        }

        /// <summary>
        /// Stores the chosen file and opens its stream with a 512000-byte cap, which makes a larger
        /// file throw. Any exception is caught and logged at debug level, so a failed upload ends
        /// without a message. Only PNG content is uploaded, and the returned logo id is set on
        /// Model but not saved here.
        /// </summary>
        private async Task LoadLogoPreview(InputFileChangeEventArgs e)
        {
            LogoFileUploaded = e.File;

            try
            {
                var browserFile = LogoFileUploaded;

                // The stream is opened before the type check, so the size limit applies to every
                // file type.
                var fileParameter = new FileParameter(
                    browserFile.OpenReadStream(512000),
                    browserFile.Name,
                    browserFile.ContentType);

                var imageFileType = ImageFileTypes.GetImageFileType(browserFile.ContentType);

                if (imageFileType == ImageFileType.Png)
                {
                    // Without a loaded model, a PNG is not uploaded.
                    if (Model != null)
                    {
                        var id = await ApiClient.File_UploadLogoFileAsync(fileParameter, browserFile.Name);
                        Model.LogoId = id;
                    }
                }
                else
                {
                    var modalOptions = new ModalOptions()
                    {
                        HideCloseButton = true,
                        Position = ModalPosition.Middle
                    };

                    var msgModal = Modal.Show<ImageAcceptError>("", modalOptions);

                    // Waits for the error modal to close and ignores its result.
                    _ = await msgModal.Result;
                }
            }
            catch (Exception exception)
            {
                logger.Debug(exception.Message);
            }
        }

        /// <summary>
        /// Each selected value is a region id string. int.Parse throws on non-numeric text, and
        /// this handler does not catch it. Example: selection ["3","7"] with only region 3 in
        /// AllRegions sets SelectedRegions to [region 3]. Unknown ids are dropped, and duplicated
        /// ids are added twice.
        /// </summary>
        private async Task RegionSelectionChanged(string[] selection)
        {
            if (Model != null)
            {
                List<SelectRegionModel> newRegionSelection = new List<SelectRegionModel>();
                foreach (string r in selection)
                {
                    var regionId = int.Parse(r);
                    var region = AllRegions.Where(r => r.Id == regionId).FirstOrDefault();

                    if (region != null)
                    {
                        newRegionSelection.Add(region);
                    }
                }
                Model.SelectedRegions = newRegionSelection;
                // After the save replaces Model, the comfort-assessment state is recomputed and
                // the protocol multiselect is rebuilt, because protocol options are read from
                // Model.
                await AutoSaveChanges();
                await AppState.setHasComfortAssessment();
                await JSRuntime.InvokeVoidAsync("rebuildMultiselect", protocolsId);
            }
        }

        /// <summary>
        /// Same pattern as regions, but ids are resolved against Model.SelectableProtocols and
        /// nothing is rebuilt afterwards.
        /// </summary>
        private async Task ProtocolSelectionChanged(string[] selection)
        {
            if (Model != null)
            {
                List<SelectProtocolModel> newProtocolSelection = new List<SelectProtocolModel>();
                foreach (string p in selection)
                {
                    var protocolId = int.Parse(p);
                    var protocol = Model.SelectableProtocols.Where(p => p.Id == protocolId).FirstOrDefault();

                    if (protocol != null)
                    {
                        newProtocolSelection.Add(protocol);
                    }
                }
                Model.SelectedProtocols = newProtocolSelection;
                await AutoSaveChanges();
            }
        }

        /// <summary>
        /// Ids are resolved against Model.SelectableRespirators, and the selection is then
        /// autosaved.
        /// </summary>
        private async Task RespiratorSelectionChanged(string[] selection)
        {
            if (Model != null)
            {
                List<SelectRespiratorModel> newRespiratorSelection = new List<SelectRespiratorModel>();
                foreach (string r in selection)
                {
                    var respiratorId = int.Parse(r);
                    var respirator = Model.SelectableRespirators.Where(r => r.Id == respiratorId).FirstOrDefault();

                    if (respirator != null)
                    {
                        newRespiratorSelection.Add(respirator);
                    }
                }
                Model.SelectedRespirators = newRespiratorSelection;
                await AutoSaveChanges();
            }
        }

        /// <summary>
        /// Returns true only if the API call completes. Model becomes the returned object, so
        /// values changed on the server show up after the next render.
        /// </summary>
        private async Task<bool> UpdateOrganizationSettings()
        {
            var result = false;
            try
            {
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
        /// Shows the create modal. Only a confirmed result whose Data is a CreateSuborgModel leads
        /// to an API call. Exceptions from the call or the refresh are swallowed.
        /// </summary>
        private async Task CreateSuborgButtonClicked()
        {
            var parameters = new ModalParameters();

            var modalOptions = new ModalOptions()
            {
                HideCloseButton = true,
                Position = ModalPosition.Middle
            };

            var modal = Modal.Show<CreateSuborgModal>("", parameters, modalOptions);

            var result = await modal.Result;

            if (!result.Cancelled)
            {
                if (result.Data != null)
                {
                    try
                    {
                        var createModel = result.Data as CreateSuborgModel;

                        if (createModel != null)
                        {
                            // A new model is sent carrying only Name from the modal's data.
                            var successful = await ApiClient.Organization_CreateSubOrgAsync(
                                new CreateSuborgModel()
                                {
                                    Name = createModel.Name,
                                });

                            if (successful)
                            {
                                // User info is refreshed before GetModel and before listeners are
                                // told through CallOrgIdUpdated that the organization changed.
                                await AppState.RefreshUserInfo();

                                Model = await GetModel();

                                AppState.CallOrgIdUpdated();

                                StateHasChanged();
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// DisableBackgroundCancel means a click outside does not close this modal. On confirmation
        /// the model is reloaded so the new respirator can appear among the options.
        /// </summary>
        private async void OpenCreateRespiratorModal()
        {
            var parameters = new ModalParameters();

            var modalOptions = new ModalOptions()
            {
                DisableBackgroundCancel = true,
                HideCloseButton = true,
                Position = ModalPosition.TopCenter
            };

            var modal = Modal.Show<CreateRespiratorModal>("", parameters, modalOptions);

            var result = await modal.Result;

            if (!result.Cancelled)
            {
                Model = await GetModel();

                // A render is requested before the JavaScript rebuild of the respirator
                // multiselect.
                StateHasChanged();

                await JSRuntime.InvokeVoidAsync("rebuildMultiselect", respiratorsId);
            }
        }

        /// <summary>
        /// Clears and refills the same list instance instead of assigning a new list.
        /// </summary>
        private async Task UpdateCustomFieldTable()
        {
            var customFields = await ApiClient.CustomField_GetAsync();
            CustomFields.Clear();
            foreach (var cf in customFields)
            {
                CustomFields.Add(cf);
            }

            StateHasChanged();
        }

        /// <summary>
        /// Opens the field editor with an empty ManageFieldModel. A null Prompt is turned into an
        /// empty string before the create call, and user info is refreshed before the table
        /// reloads.
        /// </summary>
        private async void OpenAddCustomFieldModal()
        {
            var parameters = new ModalParameters();
            parameters.Add("Model", new ManageFieldModel());

            var modalOptions = new ModalOptions()
            {
                HideCloseButton = true,
                Position = ModalPosition.Middle
            };

            var modal = Modal.Show<ManageCustomFieldModal>("", parameters, modalOptions);

            var result = await modal.Result;

            if (!result.Cancelled)
            {
                var field = result.Data as ManageFieldModel;
                if(field != null)
                {
                    if(field.Prompt == null)
                    {
                        field.Prompt = "";
                    }
                    await ApiClient.CustomField_CreateAsync(field);
                    await AppState.RefreshUserInfo();
                    await UpdateCustomFieldTable();
                }
            }
        }
        /// <summary>
        /// Fetches the current field by id. If the API returns null, no modal is shown.
        /// </summary>
        private async void OpenEditCustomFieldModal(int id)
        {
            var field = await ApiClient.CustomField_GetCustomFieldAsync(id);

            if(field != null)
            {
                var parameters = new ModalParameters();
                parameters.Add("Model", field);

                var modalOptions = new ModalOptions()
                {
                    HideCloseButton = true,
                    Position = ModalPosition.Middle
                };

                var modal = Modal.Show<ManageCustomFieldModal>("", parameters, modalOptions);

                var result = await modal.Result;

                if (!result.Cancelled)
                {
                    var updatedField = result.Data as ManageFieldModel;
                    if (updatedField != null)
                    {
                        await ApiClient.CustomField_UpdateFieldAsync(updatedField);
                        await UpdateCustomFieldTable();
                    }
                }
            }
        }
        /// <summary>
        /// Asks for confirmation through DangerModal, naming the field by its ShortName. The delete
        /// is sent by id only when the modal is confirmed.
        /// </summary>
        private async void OpenDeleteCustomFieldModal(int id)
        {
            var field = await ApiClient.CustomField_GetCustomFieldAsync(id);

            if(field != null)
            {
                var parameters = new ModalParameters();
                parameters.Add("Title", "Delete Custom Attribute");
                parameters.Add("Body", "Are you sure you want to delete this Custom Attribute: " + field.ShortName + "?");
                parameters.Add("CancelButtonText", "Cancel");
                parameters.Add("ConfirmButtonText", "Delete");

                var modalOptions = new ModalOptions()
                {
                    HideCloseButton = true,
                    Position = ModalPosition.Middle
                };

                var modal = Modal.Show<DangerModal>("", parameters, modalOptions);

                var result = await modal.Result;

                if (!result.Cancelled)
                {
                    await ApiClient.CustomField_DeleteFieldAsync(id);
                    await UpdateCustomFieldTable();
                }
            }
        }

        /// <summary>
        /// The finished state is updated on the server before it is read back. The setup modal
        /// appears only when setup is not finished, and its result is ignored.
        /// </summary>
        private async void OpenFinishSetUp()
        {
            await ApiClient.Organization_UpdateIsFinishedAsync();
            isFinishedSetUp = await ApiClient.Organization_isFinishedSetUpOrgAsync();
            if (!isFinishedSetUp)
            {
                var modalOptions = new ModalOptions()
                {
                    HideCloseButton = true,
                    Position = ModalPosition.Middle,
                    Class = "custom-modal-ft-card"
                };

                var modal = Modal.Show<FinishSetUp>("", modalOptions);
                var result = await modal.Result;
            }
        }

        /// <summary>
        /// Edit mode is entered only in the BlazorNative environment; elsewhere the call does
        /// nothing.
        /// </summary>
        private void ChangeOrgName()
        {
            if (AppState.EnvironmentType == EnvironmentType.BlazorNative)
            {
                isChangingOrgName = true;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Always leaves edit mode in BlazorNative. With a null model or an empty name nothing is
        /// sent, and otherwise the organization is updated and user info refreshed.
        /// </summary>
        private async Task SaveChangesOrgName()
        {
            if (AppState.EnvironmentType == EnvironmentType.BlazorNative)
            {
                isChangingOrgName = false;
                if (Model != null && !String.IsNullOrEmpty(Model.Name))
                {
                    await ApiClient.Organization_UpdateAsync(Model);
                    await AppState.RefreshUserInfo();
                }
            }
        }

        /// <summary>
        /// Leaves edit mode without calling the API.
        /// </summary>
        private void Cancel()
        {
            isChangingOrgName = false;
            StateHasChanged();
        }

        /// <summary>
        /// Forces a re-render of this component.
        /// </summary>
        private void RefreshComponent()
        {
            StateHasChanged();
        }
    }
}
