/*
 * Renders a table of pending team invitations supplied by the parent component through
 * AllTableData. Deleting a row is delegated upward: the clicked row is passed to the parent's
 * callback rather than removed here.
 */
using Api.Client;
using Api.Client.Factories;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace BlazorSharedUI.Components;
[Authorize]
public partial class PendingTeamMemberTable : ComponentBase
{
    /// <summary>
    /// Calls the factory on every access, so no client instance is cached by this component.
    /// </summary>
    protected IClient ApiClient => ClientFactory.GetClient();
    [CascadingParameter] public Blazored.Modal.Services.IModalService Modal { get; set; }
    [Parameter] public EventCallback<PendingTeamMemberModel> OnDeleteInviteModalClicked { get; set; }
    /// <summary>
    /// The mouse event data is unused; only the row is forwarded to the parent.
    /// </summary>
    private async Task DeleteSelected(MouseEventArgs e, PendingTeamMemberModel member)
    {
        await OnDeleteInviteModalClicked.InvokeAsync(member);

    }
    /// <summary>
    /// Has no initializer, so it stays null until the parent supplies it.
    /// </summary>
    [Parameter]
    public List<PendingTeamMemberModel> AllTableData {get;set;} 
    [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; } = default!;
    [Inject] private BaseClientFactory ClientFactory { get; set; } = default!;
    [Inject] private IAppState AppState { get; set; } = default!;
    [Inject] private IStringLocalizer<PendingTeamMemberTable> Loc { get; set; } = default!;
}
