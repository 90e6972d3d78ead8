/*
 * Lets the user export organization data as an .mfdb file from a modal. Initialization loads the
 * organization settings into Model and the person summaries, then preselects every person, every
 * selectable protocol and every selectable respirator, recording each count. Confirm turns those
 * selections into an ExportDataModel with a timestamped database name and asks the API for the
 * file. In the native host the stream is saved through a file dialog and opened with explorer;
 * otherwise it goes to the JavaScript function openPdf. A null response shows an error modal,
 * while a file response closes this modal with Ok(true).
 */
using Api.Client.Factories;
using Api.Client;
using Blazored.Modal.Services;
using Blazored.Modal;
using BlazorSharedUI;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System.Diagnostics;
using Serilog;

namespace BlazorSharedUI.Shared
{
    [Authorize]
    public partial class ExportDataModal
    {
        private static readonly ILogger logger = Log.ForContext<ExportDataModal>();

        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        [Inject] private BaseClientFactory ClientFactory { get; set; }
        [Inject] private IAppState AppState { get; set; }
        [Inject] private IStringLocalizer<ExportDataModal> Loc { get; set; }
        [CascadingParameter]
        private BlazoredModalInstance BlazoredModal { get; set; }
        [CascadingParameter] public IModalService Modal { get; set; }

        protected IClient ApiClient => ClientFactory.GetClient();

        [Parameter]
        public bool fullCopy { get; set; }
        private int OrgId;

        public List<PersonSummaryModel> AllPeople { get; set; } = new List<PersonSummaryModel>();
        /// <summary>
        /// Filled with every person's Id during initialization, and this same list instance is
        /// assigned to the export model's SelectedPeopleIds.
        /// </summary>
        public List<int> selectedPeopleIds { get; set; } = new List<int>();
        public int numselectedpeople { get; set; }
        public int numselectedprotocols { get; set; }
        public int numselectedrespirators { get; set; }
        protected ManageOrganization Model;
        public int numrecords;

        private bool isLoading = false;

        /// <summary>
        /// Model is loaded first because the selection defaults below read its selectable protocols
        /// and respirators; user info is ensured before the person summaries are requested.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            isLoading = true;
            Model = await GetModel();

            await AppState.GetUserInfoIfNull();
            var res = await ApiClient.Person_GetSummaryAsync();
            AllPeople = res.ToList();

            isLoading = false;

            foreach (var p in AllPeople)
            {
                selectedPeopleIds.Add(p.Id);
            }
            numselectedpeople = selectedPeopleIds.Count();
            // The selected sequences are set to the selectable ones, so an untouched export
            // includes all protocols and respirators.
            Model.SelectedProtocols = Model.SelectableProtocols;
            numselectedprotocols = Model.SelectedProtocols.ToList().Count();
            Model.SelectedRespirators = Model.SelectableRespirators;
            numselectedrespirators = Model.SelectedRespirators.ToList().Count();

        }

        private async Task<ManageOrganization> GetModel()
        {
            await AppState.GetUserInfoIfNull();
            var result = await AppState.GetOrganizationSettings();

            return result;
        }

        List<SelectProtocolModel> protocols = new List<SelectProtocolModel>();

        List<SelectRespiratorModel> respirators = new List<SelectRespiratorModel>();

        /// <summary>
        /// StateHasChanged is called so the exporting state renders right away, before Confirm
        /// awaits the API call.
        /// </summary>
        private void SetIsExporting(bool value)
        {
            isExporting = value;
            StateHasChanged();
        }

        bool isExporting = false;
        private async Task Cancel()
        {
            await BlazoredModal.CancelAsync();
        }

        private async Task Confirm()
        {
            // Confirm does nothing until initialization has set Model.
            if (Model == null) return;

            SetIsExporting(true);
            // The selections are copied into new lists at the moment of confirming.
            protocols = new List<SelectProtocolModel>(Model.SelectedProtocols);
            respirators = new List<SelectRespiratorModel>(Model.SelectedRespirators);
            // Appends month, day, year and time to the second, so repeated exports from one
            // organization get distinct names; the same value, plus ".mfdb", becomes the file
            // name.
            var databaseName = Model.Name + DateTime.Now.ToString("_MM-dd-yyyy_hhmmss");

            // CleanCopy is the inverse of the fullCopy parameter, so when fullCopy is false a
            // clean copy is requested.
            var exportDataModel = new ExportDataModel
            {
                DatabaseName = databaseName,
                SelectedPeopleIds = selectedPeopleIds,
                Protocols = protocols,
                Respirators = respirators,
                CleanCopy = !fullCopy,
            };

            FileResponse res = null;
            // An exception is logged and leaves res null, so it follows the same path as an empty
            // response.
            try
            {
                res = await ApiClient.Import_ExportDataAsMfdbAsync(exportDataModel);
            }
            catch (Exception ex)
            {
                logger.Error(ex, ex.ToString());
            }

            if (res == null)
            {
                SetIsExporting(false);
                await ShowExportFailModal("Error generating data file");
            }
            else
            {
                var fileName = databaseName + ".mfdb";
                var streamRef = new DotNetStreamReference(stream: res.Stream);
                SetIsExporting(false);
                // The native host writes the stream through a file dialog; any other environment
                // passes the stream reference and file name to JavaScript.
                if (AppState.EnvironmentType == EnvironmentType.BlazorNative)
                {
                    var filePath = string.Empty;
                    try
                    {
                        filePath = await AppState.OpenFileDirectoryChangingName(streamRef.Stream, fileName);
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, ex.ToString());
                    }

                    var options = new ModalOptions()
                    {
                        HideCloseButton = true,
                        Position = ModalPosition.MiddleBottom
                    };

                    if (filePath != null)
                    {
                        var parameters = new ModalParameters();
                        // True only for a non-blank path; if the save threw, filePath stays an
                        // empty string and the modal reports failure.
                        parameters.Add("isSuccessfulDownload", !String.IsNullOrEmpty(filePath) && !String.IsNullOrWhiteSpace(filePath));
                        // The modal's Result is awaited, so explorer is launched only after the
                        // user dismisses it.
                        await Modal.Show<DownloadingNativeModal>("", parameters, options).Result;


                        OpenWithDefaultProgram(filePath);
                    }
                }
                else
                {
                    await JSRuntime.InvokeVoidAsync("openPdf", streamRef, fileName);
                }


                await BlazoredModal.CloseAsync(ModalResult.Ok<bool>(true));
            }
        }
        public static void OpenWithDefaultProgram(string path)
        {
            using Process fileopener = new Process();
            fileopener.StartInfo.FileName = "explorer";
            // Quotes are removed from the path and the whole path is wrapped in quotes so explorer
            // receives it as one argument; null becomes an empty quoted string.
            fileopener.StartInfo.Arguments = "\"" + (path ?? string.Empty).Replace("\"", string.Empty) + "\"";
            fileopener.Start();
        }

        private async Task ShowExportFailModal(string failReason)
        {
            var parameters = new ModalParameters();
            parameters.Add("Title", "Export Failed");
            parameters.Add("Body", failReason);
            parameters.Add("CloseButtonText", $"{SharedLoc["Close"]}");

            var options = new ModalOptions()
            {
                Position = ModalPosition.MiddleBottom
            };

            Modal.Show<ErrorModal>("", parameters, options);
        }
    }
}
