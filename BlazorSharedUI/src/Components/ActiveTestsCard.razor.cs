/*
 * Card component that loads lists of respirators, protocols and people from the API and walks the
 * user through a chain of modals before a test runs. Both the new-test and validation actions
 * first check the cascaded device list, and with no device connected they offer a confirm modal
 * that can send the user to the devices page. With a device present, the new-test modal receives
 * the loaded lists as arrays and returns indexes into them, which are resolved back to objects
 * before the active test modal opens. The lists loaded in OnParametersSetAsync are the shared
 * state these steps read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Blazored.Modal;
using Blazored.Modal.Services;
using BlazorSharedUI.Shared;
using RenneRix;
using Api.Client.Factories;
using Api.Client;
using Serilog;

namespace BlazorSharedUI.Components
{
    [Authorize]
    public partial class ActiveTestsCard: ComponentBase 
    {
        /// <summary>
        /// One logger tagged with this component type, shared by every instance.
        /// </summary>
        private static readonly ILogger logger = Log.ForContext<ActiveTestsCard>();

        [Inject]
        private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        
        [Inject]
        private BaseClientFactory ClientFactory { get; set; }
        /// <summary>
        /// Asks the factory for a client on every access rather than caching one.
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();

        [Inject]
        private IAppState AppState { get; set; }
        [Inject]
        private IStringLocalizer<ActiveTestsCard> Loc { get; set; }
        [Inject] 
        private NavigationManager Nav { get; set; }
    
        [CascadingParameter]
        public IModalService Modal { get; set; }
        
        /// <summary>
        /// Supplied by an ancestor cascading a value under exactly this name, so an unnamed cascade
        /// of the same type does not fill it.
        /// </summary>
        [CascadingParameter(Name = "ConnectedDevices")]
        public List<Device> ConnectedDevices { get; set; }

        public List<ManagePersonModel> people { get; set; }
        public List<ProtocolModel> protocols { get; set; }
        public List<RespiratorModel> respirators { get; set; }
        /// <summary>
        /// Fixed choices built in code, not fetched; their order defines the size index returned by
        /// the new-test modal.
        /// </summary>
        public List<string> respiratorSizes { get; set; }

        /// <summary>
        /// Runs each time parameters are set, so the lists are fetched again on every parameter
        /// change, not just once.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            // The calls run in sequence: if one throws, the lists after it are not reassigned on
            // this pass, and the error is only logged and printed.
            try
            {
                respirators = (await ApiClient.Respirator_ListAsync()).ToList();
                protocols = (await ApiClient.Protocol_ListAsync()).ToList();
                people = (await ApiClient.Person_ListAsync()).ToList();
                respiratorSizes = new List<string>() { "S", "M", "L", "XL" };
            }
            catch (Exception ex)
            {
                logger.Error(ex, ex.Message);
                Console.WriteLine(ex.Message);
            }
        }

        protected async void NewTestButtonClicked()
        {
            // An empty device list routes to the connect prompt instead of the test flow.
            if(ConnectedDevices.Count() == 0)
            {
                await ShowConnectedDeviceModal();
            }
            else
            {
                StartNewTest();
            }
        }

        protected async void StartNewTest()
        {
            await ShowNewTestModal();
        }

        protected async void StartValidationCheck()
        {
            if(ConnectedDevices.Count() == 0)
            {
                await ShowConnectedDeviceModal();
            }
            else
            {
                Nav.NavigateTo("/validation");
            }
            
        }

        private async Task ShowConnectedDeviceModal()
        {
            var parameters = new ModalParameters();
            parameters.Add(nameof(ConfirmModal.Title), Loc["Connect Device"].Value);
            parameters.Add(nameof(ConfirmModal.Body), Loc["Connect Devices Explanation"].Value);
            parameters.Add(nameof(ConfirmModal.CancelButtonText), SharedLoc["Cancel"].Value);
            parameters.Add(nameof(ConfirmModal.ConfirmButtonText), SharedLoc["Connect"].Value);

            var options = new ModalOptions
            {
                HideCloseButton = true,
                Position = ModalPosition.Middle
            };
            // The empty string is the modal title; the visible title is passed through the
            // parameters above.
            var modal = Modal.Show<ConfirmModal>("", parameters, options);
            var result = await modal.Result;

            // Only the confirm button (not Cancel) navigates to the device page.
            if (!result.Cancelled)
            {
                Nav.NavigateTo("/devices");
            }
        }

        /// <summary>
        /// Skipping goes straight to the new-test flow, while confirming goes through
        /// StartValidationCheck, which repeats the device check before navigating.
        /// </summary>
        private async Task ShowRunValidationCheckModal()
        {
            var parameters = new ModalParameters();
            parameters.Add(nameof(ConfirmModal.Title), Loc["Run Validation Check"].Value);
            parameters.Add(nameof(ConfirmModal.Body), Loc["Validation Check Explanation"].Value);
            parameters.Add(nameof(ConfirmModal.CancelButtonText), SharedLoc["Skip"].Value);
            parameters.Add(nameof(ConfirmModal.ConfirmButtonText), Loc["Run Validation Check"].Value);

            var options = new ModalOptions
            {
                HideCloseButton = true,
                Position = ModalPosition.Middle
            };
            var modal = Modal.Show<ConfirmModal>("", parameters, options);
            var result = await modal.Result;

            if (result.Cancelled)
            {
                StartNewTest();
            }
            else
            {
                StartValidationCheck();
            }
        }

        private async Task ShowNewTestModal()
        {
            var parameters = new ModalParameters();
            // Each array keeps its list's order, which lets the index fields of the returned
            // TestParams be used directly on the lists below.
            parameters.Add(nameof(NewTestModal.People), people.ToArray());
            parameters.Add(nameof(NewTestModal.ConnectedDevices), ConnectedDevices.ToArray());
            parameters.Add(nameof(NewTestModal.Respirators), respirators.ToArray());
            parameters.Add(nameof(NewTestModal.Protocols), protocols.ToArray());
            parameters.Add(nameof(NewTestModal.RespiratorSizes), respiratorSizes.ToArray());
            
            var options = new ModalOptions{Position = ModalPosition.Middle};
            var modal = Modal.Show<NewTestModal>("", parameters, options);
            var result = await modal.Result;

            if (!result.Cancelled)
            {
                // If the result data is not a TestParams, GetValueOrDefault yields a default
                // struct, so every index field is zero and the first entry of each list is chosen.
                var testParams = (result.Data as NewTestModal.TestParams?).GetValueOrDefault();

                // Indexes are looked up in the current lists, so these must still hold the same
                // items, in the same order, as the arrays shown in the modal.
                RespiratorModel respirator = respirators[testParams.SelectedRespiratorIndex];
                ProtocolModel protocol = protocols[testParams.SelectedProtocolIndex];
                Device device = ConnectedDevices[testParams.SelectedDeviceIndex];
                ManagePersonModel person = people[testParams.SelectedPersonIndex];
                string respiratorSize = respiratorSizes[testParams.SelectedRespiratorSizeIndex];

                await ShowActiveTestModal(person, respirator, protocol, device, respiratorSize);
            }
        }

        private async Task ShowActiveTestModal(ManagePersonModel person, RespiratorModel respirator, ProtocolModel protocol, Device device, string respiratorSize)
        {
            var parameters = new ModalParameters();
            // Background clicks and the close button are both disabled, so the active test modal
            // can only be closed by its own code.
            var options = new ModalOptions{DisableBackgroundCancel = true, HideCloseButton=true, Size=ModalSize.ExtraLarge, Position=ModalPosition.Custom, PositionCustomClass="custom-modal-position"};
            var modal = Modal.Show<ActiveTestModal>("", parameters, options);
            var result = await modal.Result;
        }
    }
}
