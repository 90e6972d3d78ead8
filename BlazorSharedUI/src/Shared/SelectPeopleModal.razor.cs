/*
 * Code-behind for a Blazored modal that lets the user pick people from a list and hands back the
 * chosen ids. Clicking a person toggles its id in selectedPeopleIds; Confirm closes the modal with
 * that list as the Ok result, while Cancel closes it without a result. Creating a person opens a
 * nested ManagePersonModal, and unless that one is cancelled, the person summaries are reloaded
 * from the API so the new entry shows up.
 */
using Api.Client;
using Api.Client.Factories;
using RenneRix;
using BlazorSharedUI.Components;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BlazorSharedUI.Shared
{
    [Authorize]
    public partial class SelectPeopleModal

    {
        private static readonly ILogger logger = Log.ForContext<SelectPeopleModal>();

        [CascadingParameter] private BlazoredModalInstance BlazoredModal { get; set; } = default!;
        /// <summary>
        /// A client is fetched from the factory on each access rather than stored.
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();

        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; } = default!;

        [Inject] private BaseClientFactory ClientFactory { get; set; } = default!;

        [Inject] private IStringLocalizer<SelectPeopleModal> Loc { get; set; } = default!;

        [CascadingParameter] public IModalService Modal { get; set; } = default!;
        [CascadingParameter] public bool isAddPersonModalShowing { get; set; }

        [Parameter]
        public List<PersonSummaryModel>? PeopleData { get; set; }
        public int? SelectedPersonId { get; set; }

        [Parameter] public bool showCheckbox { get; set; } = false;

        public List<int> selectedPeopleIds { get; set; } = new List<int>();

        protected override void OnInitialized()
        {
            // Overwrites any cascaded value so the component starts with the nested modal marked
            // as closed.
            isAddPersonModalShowing = false;
        }

        private void ConfirmSelectPerson(int id)
        {
            SelectedPersonId = id;
        }


        private void SelectedPeopleChanged(List<int> newPeopleIds)
        {
            selectedPeopleIds = newPeopleIds;

        }
        /// <summary>
        /// Toggles membership: with [3,5], clicking 5 gives [3] and then clicking 7 gives [3,7].
        /// SelectedPersonId is set to the clicked id even when that id is being deselected.
        /// </summary>
        private void SelectPerson(int id)
        {
            SelectedPersonId = id;
            if (selectedPeopleIds.Contains(id))
            {
                selectedPeopleIds.Remove(id);
            }
            else
            {
                selectedPeopleIds.Add(id);
            }
        }
        private async Task Cancel()
        {
            await BlazoredModal.CancelAsync();
        }
        private async Task Confirm()
        {
            // The caller receives this same list instance, not a copy.
            await BlazoredModal.CloseAsync(ModalResult.Ok(selectedPeopleIds));
        }
        private async Task CreatePersonClicked()
        {
            var options = new ModalOptions()
            {
                Position = ModalPosition.Custom,
                PositionCustomClass = "custom-modal-position"
            };
            var show = Modal.Show<ManagePersonModal>("",options);
            isAddPersonModalShowing = true;
            var result = await show.Result;
            // Only a non-cancelled close of the nested modal triggers a reload.
            if (!result.Cancelled)
            {
                try
                {
                    var peoplesResults = await ApiClient.Person_GetSummaryAsync();
                    PeopleData = peoplesResults.ToList();
                }
                catch (Exception ex)
                {
                    // On failure PeopleData keeps its previous contents.
                    logger.Error(ex, ex.Message);
                    Console.WriteLine(ex.Message);
                }
            }
            // Runs after both success and failure, so the view re-renders and the flag is cleared
            // either way.
            isAddPersonModalShowing = false;
            StateHasChanged();

        }

    }
}
