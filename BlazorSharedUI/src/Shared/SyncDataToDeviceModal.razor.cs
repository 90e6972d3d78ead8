/*
 * Builds an export database of people, protocols and respirators and writes it to a connected
 * device chosen by serial number. Initialization loads the organization settings and the people
 * summaries, then forms a timestamped database name. Confirm chooses the data by sync mode and
 * passes it to SyncData, which requests an .mfdb file from the API and hands it to
 * SendFileToDevice. SendFileToDevice reads the file into bytes and writes them to the matching
 * device. Each outcome opens a success or error modal, and only success closes this modal.
 */
using RenneRix;
using Api.Client;
using Api.Client.Factories;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Serilog;
using System.IO.Compression;

namespace BlazorSharedUI.Shared
{
    [Authorize]
    public partial class SyncDataToDeviceModal
    {
        [Inject]
        private Microsoft.JSInterop.IJSRuntime JSRuntime { get; set; }

        [Inject]
        private IStringLocalizer<SharedResource> SharedLoc { get; set; }

        [Inject]
        private BaseClientFactory ClientFactory { get; set; }

        [Inject]
        private IAppState AppState { get; set; }        

        [Inject]
        private IStringLocalizer<SyncDataToDeviceModal> Loc { get; set; }        

        /// <summary>
        /// The client is fetched from the factory again on every access rather than cached.
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();
        [CascadingParameter] private BlazoredModalInstance BlazoredModal { get; set; }
        [CascadingParameter] public IModalService Modal { get; set; }
        /// <summary>
        /// Cascaded from an ancestor; SendFileToDevice searches it for the device whose serial
        /// number equals deviceSerialNo.
        /// </summary>
        [CascadingParameter(Name = "ConnectedDevices")] public List<Device> ConnectedDevices { get; set; }

        /// <summary>
        /// Filled in OnInitializedAsync and used both as the export database name and as the base
        /// of the file name.
        /// </summary>
        private string databaseName { get;set;} = "";

        public List<PersonSummaryModel> AllPeople { get; set; } = new List<PersonSummaryModel>();
        [Parameter]
        public string deviceName { get; set; } = "";
        [Parameter]
        public string deviceSerialNo { get; set; } = "";

        private bool isLoading = false;
        private bool isSyncing = false;
        private int OrgId = default!;

        protected ManageOrganization Model = default!;

        private string regionsId = "region-select";
        private string protocolsId = "protocol-select";
        private string respiratorsId = "respirator-select";

        private List<SelectProtocolModel> protocolSelections = new List<SelectProtocolModel>();
        private List<SelectRespiratorModel> respiratorSelections = new List<SelectRespiratorModel>();

        public List<int> selectedPeopleIds { get; set; } = new List<int>();
        /// <summary>
        /// CleanCopy is the default mode, so a user who never touches the mode choice exports
        /// everything without fit tests.
        /// </summary>
        private SyncMode SelectedSyncMode = SyncMode.CleanCopy;
        public int numselectedpeople { get; set; }
        /// <summary>
        /// Set by SyncData just before the export and shown by the success modal.
        /// </summary>
        public int numrecords = default;
        public bool includeFitTests { get; set; }

        protected override async Task OnInitializedAsync()
        {
            isLoading = true;

            Model = await GetModel();

            await AppState.GetUserInfoIfNull();           
            
            var people = await ApiClient.Person_GetSummaryAsync();
            AllPeople = people.ToList();

            // The hh specifier is a 12-hour clock with no AM/PM marker. The format itself adds
            // only digits, dashes and underscores, so it passes ValidateDatabaseName unless
            // Model.Name contains ';' or ':'.
            databaseName = Model.Name + DateTime.Now.ToString("_MM-dd-yyyy_hhmmss");

            isLoading = false;
        }

        private async Task<ManageOrganization> GetModel()
        {
            await AppState.GetUserInfoIfNull();
            return await AppState.GetOrganizationSettings();
        }

        /// <summary>
        /// StateHasChanged forces a re-render, so the syncing state appears before the long awaits
        /// that follow.
        /// </summary>
        private void SetIsSyncing(bool value)
        {
            isSyncing = value;
            StateHasChanged();
        }

        private async Task Cancel() => await BlazoredModal.CancelAsync();        

        private async Task Confirm()
        {
            // Model is assigned in OnInitializedAsync, so a confirm before loading finishes does
            // nothing.
            if(Model == null)
                return;

            // These defaults are every loaded person and every selectable protocol and respirator.
            // FullCopy keeps them with cleanCopy false, so it differs from CleanCopy only in that
            // flag.
            var people = MakeSelectionListFromPeople(AllPeople);
            var protocols = Model.SelectableProtocols.ToList();
            var respirators = Model.SelectableRespirators.ToList();
            var cleanCopy = false;
            
            // check for the mode and include the selected/checked ones if needed
            if(SelectedSyncMode == SyncMode.CleanCopy)
                cleanCopy = true;
            else if(SelectedSyncMode == SyncMode.Manual) 
            {
                // Manual mode replaces all three lists with the user's picks, and cleanCopy
                // becomes the inverse of the fit-test checkbox.
                people = selectedPeopleIds;
                protocols = protocolSelections;
                respirators = respiratorSelections;
                cleanCopy = !includeFitTests;
            }

            await SyncData(databaseName, people, protocols, respirators, cleanCopy);
        }

        private async Task SyncData(string dbName, List<int> people, List<SelectProtocolModel> protocols, List<SelectRespiratorModel> respirators, bool cleanCopy = false)
        {
            SetIsSyncing(true);
            if(!ValidateDatabaseName(dbName))
            {
                SetIsSyncing(false);
                await ShowSyncFailModal(Loc["Fail Name"].Value);
                return;
            }

            // The count is a plain sum of list sizes; for example, 5 people, 2 protocols and 3
            // respirators give 10.
            numrecords = people.Count() + protocols.Count() + respirators.Count();

            var exportModel = new ExportDataModel()
            {
                DatabaseName = dbName,
                SelectedPeopleIds = people,
                Protocols = protocols,
                Respirators = respirators,
                CleanCopy = cleanCopy
            };

            FileResponse response = null;
            // A thrown API error is only written to the console; response stays null and the "Fail
            // File" modal is shown instead.
            try
            {
                response = await ApiClient.Import_ExportDataAsMfdbAsync(exportModel);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            if(response == null)
            {
                SetIsSyncing(false);
                await ShowSyncFailModal(Loc["Fail File"].Value);
                return;
            }

            // For example, a database named "Site_03-14-2024_021530" is written as
            // "Site_03-14-2024_021530.mfdb".
            var filename = dbName + ".mfdb";
            var status = await SendFileToDevice(filename, response);
            SetIsSyncing(false);
            
            if(status)
            {
                await ShowSyncSuccessModal();
            }
            else
            {
                await ShowSyncFailModal(Loc["Fail Write"].Value);
            }
        }
        
        private async Task<bool> SendFileToDevice(string filename, FileResponse file)
        {
            // If no connected device reports the requested serial number, false is returned and
            // SyncData shows the "Fail Write" modal.
            var device = ConnectedDevices.FirstOrDefault(d => d.GetInfo().SerialNumber == deviceSerialNo);
            if(device == null)
            {
                return false;
            }
            
            var stream = file.Stream;

            // The buffer is sized from stream.Length, so the response stream must support Length.
            byte[] fileBytes = new byte[stream.Length];
            try
            {                                
                // The using block disposes the response stream once its bytes have been copied
                // out.
                using (stream)
                {
                    // Rewinds to the start so the copy begins at the first byte even if the stream
                    // was already advanced.
                    stream.Seek(0, SeekOrigin.Begin);
                    stream.Read(fileBytes, 0, fileBytes.Length);
                }                
            }
            catch (Exception ex)
            {                
                Console.WriteLine (ex.Message);                
                return false;
            }
            Console.WriteLine ("Bytes length of the file is: " + fileBytes.Length);

            // The device's write result becomes the success status that SyncData checks.
            return await device.WriteDB(filename, fileBytes);
        }

        private async Task ShowSyncSuccessModal()
        {
            var parameters = new ModalParameters();
            parameters.Add("numrecords", numrecords);
            parameters.Add("deviceName", deviceName);
            parameters.Add("deviceSerialNo", deviceSerialNo);

            var options = new ModalOptions()
            {
                HideCloseButton = true,
                Position = ModalPosition.MiddleCenter
            };

            // Waits until the completion modal is dismissed before closing this modal.
            var result = await Modal.Show<DataSyncCompleteModal>("", parameters, options).Result;

            // Closes this modal as Ok and passes the organization model back to the caller.
            await BlazoredModal.CloseAsync(ModalResult.Ok<ManageOrganization>(Model));
        }

        private async Task ShowSyncFailModal(string failReason)
        {
            var parameters = new ModalParameters();
            parameters.Add("Title", Loc["Sync Failed"].Value);
            parameters.Add("Body", failReason);
            parameters.Add("CloseButtonText", SharedLoc["Close"].Value);

            var options = new ModalOptions()
            {
                Position = ModalPosition.MiddleCenter
            };

            // This call is not awaited, so SyncData returns at once and this modal stays open
            // under the error.
            Modal.Show<ErrorModal>("", parameters, options);
        }
        
        /// <summary>
        /// Used by the markup to mark which mode option is checked.
        /// </summary>
        private bool isModeChecked(SyncMode currentMode) 
        {
            return SelectedSyncMode == currentMode;
        }

        private void SetSelectedSyncMode(SyncMode syncMode)
        {
            SelectedSyncMode = syncMode;
        }

        private async Task OpenSelectPeopleModal()
        {
            var parameters = new ModalParameters();
            parameters.Add("PeopleData", AllPeople);
            parameters.Add("showCheckbox", true);

            var selectPeopleModalOptions = new ModalOptions()
            {
                Size = ModalSize.ExtraLarge,
                HideCloseButton = true,
                Position = ModalPosition.BottomCenter
            };

            // A cancelled dialog or null data keeps the previous selection unchanged.
            var result = await Modal.Show<SelectPeopleModal>("", parameters, selectPeopleModalOptions).Result;
            if (!result.Cancelled){
                if(result.Data != null)
                {
                    selectedPeopleIds = (List<int>)result.Data ?? default!;
                }
            }
        }

        /// <summary>
        /// Each selected value must be an integer string because int.Parse throws otherwise. Ids
        /// are looked up in Model.SelectedProtocols and those not found are dropped. The result
        /// replaces the previous selection rather than adding to it.
        /// </summary>
        private void ProtocolSelectionChanged(string[] selection)
        {
            if(Model != null)
            {
                List<SelectProtocolModel> protocols = new List<SelectProtocolModel>();

                foreach(var protocolIdStr in selection)
                {
                    var protocolId = int.Parse(protocolIdStr);
                    var protocol = Model.SelectedProtocols.Where(p => p.Id == protocolId).FirstOrDefault();
                    if(protocol != null){
                        protocols.Add(protocol);
                    }
                }

                this.protocolSelections = protocols;
            }
        }

        /// <summary>
        /// Mirrors ProtocolSelectionChanged for respirators, using Model.SelectedRespirators as the
        /// lookup source.
        /// </summary>
        private void RespiratorSelectionChanged(string[] selection)
        {
            if(Model != null)
            {
                var respirators = new List<SelectRespiratorModel>();

                foreach(var respiratorIdStr in selection)
                {
                    var respiratorId = int.Parse(respiratorIdStr);
                    var respirator = Model.SelectedRespirators.Where(p => p.Id == respiratorId).FirstOrDefault();
                    if(respirator != null){
                        respirators.Add(respirator);
                    }
                }

                this.respiratorSelections = respirators;
            }
        }

        /// <summary>
        /// Rejects any name containing ';' or ':'; for example, "Lab:1" fails and "Lab_1" passes.
        /// </summary>
        private static bool ValidateDatabaseName(string name)
        {
            if(name.Contains(";"))
            {
                return false;
            }
            if(name.Contains(":"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns an empty list for a null or empty input, so callers never receive null.
        /// </summary>
        private static List<int> MakeSelectionListFromPeople(List<PersonSummaryModel> people)
        {
            var selectionIds = new List<int>();

            if(people != null && people.Count > 0)
            {
                foreach(var person in people)
                {
                    selectionIds.Add(person.Id);
                }
            }

            return selectionIds;
        }

        /// <summary>
        /// Confirm handles CleanCopy and Manual explicitly; FullCopy uses the defaults it sets up
        /// first.
        /// </summary>
        private enum SyncMode
        {
            CleanCopy,
            FullCopy,
            Manual
        }
    }
}
