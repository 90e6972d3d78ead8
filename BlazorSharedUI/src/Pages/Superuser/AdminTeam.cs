/*
 * Renders the superuser team page as two child tables, one for current team members and one for
 * pending invitations. OnParametersSetAsync loads both from the API into Team and Invites. The
 * add-member modal's returned InviteLinkCreateModel is sent to create an invite, and both lists
 * are then reloaded. Closing that modal without a cancel and without data shows an error modal
 * instead. Deleting an invite needs a confirmation, and the invite list is reloaded afterwards
 * whatever the choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Api.Client;
using Api.Client.Factories;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using BlazorSharedUI.Shared;
using Serilog;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using BlazorSharedUI.Components;

namespace BlazorSharedUI.Pages.Superuser
{


    [Authorize]
    [Route("/admin/team")]
    public class AdminTeam : ComponentBase
    {

        static readonly ILogger logger = Log.ForContext<AdminTeam>();

       /// <summary>
       /// Starts empty, so the first render, which happens before the API calls finish, shows an
       /// empty pending table instead of null.
       /// </summary>
       List<PendingTeamMemberModel> Invites = new List<PendingTeamMemberModel>();


        protected IClient ApiClient => ClientFactory.GetClient();

        [CascadingParameter] public IModalService Modal { get; set; }
        [Inject] private BaseClientFactory ClientFactory { get; set; }
        [Inject] private IAppState AppState { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        [Inject] private IStringLocalizer<AdminTeam> Loc { get; set; }
        [Inject] private NavigationManager Nav { get; set; }

        /// <summary>
        /// Starts empty for the same reason, and each load swaps in a new list, which the child
        /// table receives on the next render.
        /// </summary>
        List<TeamMemberModel> Team = new();
        [Parameter]
        public List<TeamMemberModel> AllTableData { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "p-5");

            builder.OpenElement(2, "h1");
            // The heading text comes from Loc, the localizer for this component, not from the
            // shared resources.
            builder.AddContent(3, Loc["Melnelix Team"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(4, "\r\n    ");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "mb-4");
            builder.OpenComponent<AdminTeamMemberTable>(7);
            builder.AddAttribute(8, "OnAddTeamMemberModalClicked", EventCallback.Factory.Create(this, new Func<Task>(OpenAddTeamMemberModal)));
            builder.AddAttribute(9, "AllTableData", Team);
            // Wiring the member table's delete event to OnParametersSetAsync makes a deletion
            // reload both the team list and the invite list.
            builder.AddAttribute(9, "OnDeleteUserClicked", EventCallback.Factory.Create(this, new Func<Task>(OnParametersSetAsync)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(10, "\r\n    ");

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "my-4 ");
            builder.OpenComponent<PendingTeamMemberTable>(13);
            builder.AddAttribute(14, "OnDeleteInviteModalClicked", EventCallback.Factory.Create<PendingTeamMemberModel>(this, new Func<PendingTeamMemberModel, Task>(OpenDeleteInviteModal)));
            builder.AddAttribute(15, "AllTableData", Invites);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// The two fetches run one after the other. Because the method is async, Blazor renders the
        /// empty lists first and renders again once this task completes.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            var result = await ApiClient.Settings_GetSuperUsersAsync();
            // ToList makes a new list, so the child table gets a new reference on each load.
            Team = result.ToList();
            var invites = await ApiClient.Settings_GetPendingSuperUsersAsync();
            Invites = invites.ToList();
        }

        private async Task OpenAddTeamMemberModal()
        {
            var parameters = new ModalParameters();
            parameters.Add(nameof(AddAdminTeamMemberModal.Model), new InviteLinkCreateModel());

            //Modal options
            var options = new ModalOptions()
            {
                HideCloseButton = true,
                Position = ModalPosition.Top
            };

            var modalResult = await Modal.Show<AddAdminTeamMemberModal>("", parameters, options).Result;
            // Cancelling shows no error; the error dialog appears only when the dialog closed
            // without a cancel and without data.
            if (modalResult != null && !modalResult.Cancelled && modalResult.Data != null)
            {
                // The as cast gives null when Data is of another type; nothing is then sent and no
                // error modal is shown.
                var teamMember = modalResult.Data as InviteLinkCreateModel;
                if (teamMember != null)
                {

                    // The invite is created before the lists are fetched again, so the new pending
                    // invitation appears in the reloaded Invites.
                    await ApiClient.InviteLink_CreateInviteAsync(teamMember);
                    var result = await ApiClient.Settings_GetSuperUsersAsync();
                    Team = result.ToList();
                    var invites = await ApiClient.Settings_GetPendingSuperUsersAsync();
                    Invites = invites.ToList();

                }
            }
            else if (modalResult == null || !modalResult.Cancelled)
            {
                var parameterError = new ModalParameters();
                parameterError.Add(nameof(ErrorModal.Title), SharedLoc["Error"].Value);
                parameterError.Add(nameof(ErrorModal.Body), Loc["EmailError"].Value);
                parameterError.Add(nameof(ErrorModal.CloseButtonText), SharedLoc["Close"].Value);

                //Modal options
                var optionsError = new ModalOptions()
                {
                    Position = ModalPosition.Top
                };

                // This call is not awaited, so the method returns without waiting for the error
                // modal to close.
                Modal.Show<ErrorModal>("", parameterError, optionsError);
            }
        }

        /// <summary>
        /// The modal's OK and Cancel labels are fixed English strings, while the delete call uses
        /// the invite's InviteLinkId.
        /// </summary>
        async Task OpenDeleteInviteModal(PendingTeamMemberModel member)
        {
            var parameters = new ModalParameters();
            parameters.Add(nameof(RemoveSelfDangerModal.Title), "Delete Invitation");
            parameters.Add(nameof(RemoveSelfDangerModal.Body), "This invitation will be removed from the list and the link will no longer be active.");
            parameters.Add(nameof(RemoveSelfDangerModal.OkButtonText), "Ok");
            parameters.Add(nameof(RemoveSelfDangerModal.CancelButtonText), "Cancel");

            //Modal options
            var options = new ModalOptions()
            {
                HideCloseButton = true,
                Position = ModalPosition.Top
            };

            var modalResult = await Modal.Show<RemoveSelfDangerModal>("", parameters, options).Result;
            if (!modalResult.Cancelled)
            {
                await ApiClient.InviteLink_DeleteInvitationAsync(member.InviteLinkId);
            }
            // Runs after both the confirm path and the cancel path, so even a cancelled dialog
            // triggers one fetch of pending invitations.
            var invites = await ApiClient.Settings_GetPendingSuperUsersAsync();
            Invites = invites.ToList();
        }
    }
}
