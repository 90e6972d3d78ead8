/*
 * A settings page that shows the organization's team members and pending invitations in two
 * tables, fetched from the API each time parameters are set. Adding a member opens a modal seeded
 * with the organization id; a returned invite model is sent to the API, and the pending list is
 * then fetched again. Deleting an invitation goes through a confirmation modal, and the pending
 * list is refetched afterwards whether or not the user confirmed. A confirmed add modal that
 * returns no data shows a localized email error instead.
 */
#pragma warning disable 1591

namespace BlazorSharedUI.Pages.Settings;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BlazorSharedUI;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Api.Client;
using Api.Client.Factories;
using Microsoft.Extensions.Localization;
using Blazored.Modal;
using BlazorSharedUI.Components;
using BlazorSharedUI.Shared;
using Blazored.Modal.Services;
using Serilog;

[Authorize]
[Route("/settings/team")]
public class TeamSettings : ComponentBase
{
    private static readonly ILogger logger = Log.ForContext<TeamSettings>();
    private List<TeamMemberModel> Team = new List<TeamMemberModel>();

    private List<PendingTeamMemberModel> Invites = new List<PendingTeamMemberModel>();

	/// <summary>
	/// Set from AppState after user info is loaded, and copied into each new invite model.
	/// </summary>
	public int OrgId;
	/// <summary>
	/// While true, a loading text replaces both tables.
	/// </summary>
	private bool PageLoading;

	[Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
	[Inject] private BaseClientFactory ClientFactory { get; set; }
    [Inject] private IStringLocalizer<TeamSettings> Loc { get; set; }

    [Inject] private IAppState AppState { get; set; }
    [CascadingParameter] public IModalService? Modal { get; set; }
    protected IClient ApiClient => ClientFactory.GetClient();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "p-5");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "id", "settings-container");
        if (PageLoading)
        {
            builder.AddContent(4, SharedLoc["Loading"].Value);
        }
        else
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "row d-flex justify-content-between align-content-end");
            builder.OpenElement(7, "h1");
            builder.AddContent(8, Loc["Team Members"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "my-4 ");
            builder.OpenComponent<TeamMemberTable>(12);
            builder.AddAttribute(13, "OnAddTeamMemberModalClicked", EventCallback.Factory.Create(this, OpenAddTeamMemberModal));
            builder.AddAttribute(14, "AllTableData", Team);
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "row d-flex justify-content-between align-content-end");
            builder.OpenElement(18, "h1");
            builder.AddContent(19, Loc["Pending Invitations"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "my-4 ");
            builder.OpenComponent<PendingTeamMemberTable>(23);
            builder.AddAttribute(24, "OnDeleteInviteModalClicked", EventCallback.Factory.Create<PendingTeamMemberModel>(this, OpenDeleteInviteModal));
            builder.AddAttribute(25, "AllTableData", Invites);
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(26, "<style></style>");
    }

    protected override async Task OnParametersSetAsync()
    {
        await AppState.GetUserInfoIfNull();
        // A null organization id becomes 0 through the default value.
        OrgId = AppState.OrgId ?? default;

        // Both lists are replaced with fresh copies from the API on every parameter set, members
        // first and then invitations.
        IList<TeamMemberModel> team = await ApiClient.Settings_GetTeamMembersAsync();
        Team = team.ToList();
            
        IList<PendingTeamMemberModel> inviteTeam = await ApiClient.Settings_GetPendingTeamMembersAsync();
        Invites = inviteTeam.ToList();


    }

    private async Task OpenDeleteInviteModal(PendingTeamMemberModel member)
    {
        var parameters = new ModalParameters();
        parameters.Add("Title", "Delete Invitation");
        parameters.Add("Body", "This invitation will be removed from the list and the link will no longer be active.");
        // Each key is bound by name to a parameter of RemoveSelfDangerModal.
        parameters.Add("OkButtonText", "Ok");
        parameters.Add("CancelButtonText", "Cancel");

        var options = new ModalOptions()
        {
            HideCloseButton = true,
            Position = ModalPosition.BottomCenter,
        };

        var modal = Modal.Show<RemoveSelfDangerModal>("", parameters, options);


        var result = await modal.Result;
        if (!result.Cancelled)
        {
            // Only a confirmed dialog deletes the invitation, identified by its InviteLinkId.
            await ApiClient.InviteLink_DeleteInvitationAsync(member.InviteLinkId);
        }
        // Runs after both confirm and cancel, so the pending list is always refetched.
        IList<PendingTeamMemberModel> inviteTeam = await ApiClient.Settings_GetPendingTeamMembersAsync();
        Invites = inviteTeam.ToList();
    }

    private async Task OpenAddTeamMemberModal()
    {
        var parameters = new ModalParameters();
        // The modal starts from an invite model that already carries this page's OrgId.
        parameters.Add("Model", new InviteLinkCreateModel { OrgId = OrgId });

        var options = new ModalOptions()
        {
            HideCloseButton = true,
            Position = ModalPosition.BottomCenter,
        };

        var modal =  Modal.Show<AddTeamMemberModal>("", parameters, options);


        var result = await modal.Result;

        // Three outcomes: a cancelled modal does nothing; a confirmed one with data creates the
        // invite and refetches invites; a confirmed one without data shows the email error.
        if (!result.Cancelled && result.Data != null)
        {
            // Data of any other type skips the create call, but the pending list is still
            // refetched.
            if (result.Data as InviteLinkCreateModel is InviteLinkCreateModel model)
            {
                await ApiClient.InviteLink_CreateInviteAsync(model);
            }

            IList<PendingTeamMemberModel> inviteTeam = await ApiClient.Settings_GetPendingTeamMembersAsync();
            Invites = inviteTeam.ToList();
        }else if (!result.Cancelled)
        {
            var errorParameters = new ModalParameters();
            errorParameters.Add("Title", (string)SharedLoc["Error"]);
            errorParameters.Add("Body", (string)Loc["EmailError"]);
            errorParameters.Add("CloseButtonText", (string)SharedLoc["Close"]);

            var errorOptions = new ModalOptions()
            {
                Position = ModalPosition.BottomCenter,
            };

            // The error modal is shown without awaiting its result, so the handler returns at
            // once.
            Modal.Show<ErrorModal>("", errorParameters, errorOptions);
        }
    }
}
