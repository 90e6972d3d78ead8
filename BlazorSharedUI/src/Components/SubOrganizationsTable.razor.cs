/*
 * Renders a card containing a sub-organization table whose columns depend on two things: Members
 * shows only in the Cloud environment, and an Actions column shows only with ShowGoToButton. When
 * the list is null or empty, the table body stays empty and a message appears below it.
 * OnParametersSet picks that message from ShowCreateMessage before rendering. A row's Go To button
 * sets the app state's organization, refreshes the user info, and then fully reloads the current
 * URL.
 */
using Api.Client;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace BlazorSharedUI.Components;
[Authorize]
public class SubOrganizationsTable : ComponentBase
{
    /// <summary>
    /// May be null despite the default! initializer; rendering treats null the same as an empty
    /// list.
    /// </summary>
    [Parameter] public List<SuborgSummaryModel> AllTableData { get; set; } = default!;
    [Parameter] public bool ShowGoToButton { get; set; }
    [Parameter] public bool ShowCreateMessage { get; set; } = false;

    [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
    [Inject] private IAppState AppState { get; set; }
    [Inject] private IStringLocalizer<SubOrganizationsTable> Loc { get; set; }
    [Inject] private NavigationManager Nav { get; set; }

    /// <summary>
    /// Reassigned in OnParametersSet, so it always matches the latest ShowCreateMessage when
    /// rendering.
    /// </summary>
    private string NoSubOrgsMessage { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Computed once per render and reused for both the header and the cells, so the column
        // counts agree.
        var showMembers = AppState.EnvironmentType == EnvironmentType.Cloud;
        var hasSubOrgs = AllTableData != null && AllTableData.Any();

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "w-100 card radius-8 shadow mt-2");
        builder.AddAttribute(2, "style", "min-height: 10rem; width: 800px;");
        builder.OpenElement(3, "table");
        builder.AddAttribute(4, "id", "datatable");
        builder.AddAttribute(5, "class", "table radius-8");

        builder.OpenElement(6, "thead");
        builder.AddAttribute(7, "class", "bg-gray-light");
        builder.OpenElement(8, "tr");
        builder.OpenElement(9, "th");
        builder.AddAttribute(10, "class", "exo-600");
        builder.AddContent(11, SharedLoc["Name"].Value);
        builder.CloseElement();
        builder.OpenElement(13, "th");
        builder.AddAttribute(14, "class", "exo-600");
        builder.AddContent(15, SharedLoc["Created"].Value);
        builder.CloseElement();
        if (showMembers)
        {
            builder.OpenElement(16, "th");
            builder.AddAttribute(17, "class", "exo-600");
            builder.AddContent(18, Loc["Members"].Value);
            builder.CloseElement();
        }
        if (ShowGoToButton)
        {
            builder.OpenElement(19, "th");
            builder.AddAttribute(20, "class", "exo-600");
            builder.AddContent(21, SharedLoc["Actions"].Value);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(23, "tbody");
        if (hasSubOrgs)
        {
            foreach (var summary in AllTableData)
            {
                var subOrg = summary;
                builder.OpenElement(24, "tr");
                builder.OpenElement(25, "td");
                builder.AddContent(26, subOrg.Name);
                builder.CloseElement();
                builder.OpenElement(28, "td");
                // Converted to local time and formatted as month/day/year with a 12-hour clock and
                // an AM/PM designator. The separators and the designator follow the current
                // culture.
                builder.AddContent(29, subOrg.Created.ToLocalTime().ToString("MM/dd/yyyy hh:mm tt"));
                builder.CloseElement();
                if (showMembers)
                {
                    builder.OpenElement(30, "td");
                    builder.AddContent(31, subOrg.MemberCount);
                    builder.CloseElement();
                }
                if (ShowGoToButton)
                {
                    builder.OpenElement(32, "td");
                    builder.OpenElement(33, "button");
                    builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                        () => ChangeOrganization(subOrg.Id)));
                    builder.AddAttribute(35, "class", "exo-700 btn btn-melnelix-secondary ml-2");
                    builder.AddAttribute(36, "style", "min-width: 5rem;");
                    builder.AddContent(37, "Go To Sub Org");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }
        builder.CloseElement();
        builder.CloseElement();

        // The empty-state message is placed after the table but inside the card div.
        if (!hasSubOrgs)
        {
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "m-5");
            builder.OpenElement(40, "p");
            builder.AddAttribute(41, "class", "exo-500 text-melnelixt-black text-center");
            builder.AddContent(42, NoSubOrgsMessage);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    //Change organization 
    private async Task ChangeOrganization(int orgId)
    {
        // The steps run in this order and are awaited. Because forceLoad is set, the navigation
        // does a full browser reload of the same URL instead of client-side routing, so the page
        // reloads under the newly set organization.
        await AppState!.SetOrgId(orgId);
        await AppState.RefreshUserInfo();
        Nav.NavigateTo(Nav.Uri, forceLoad: true);
    }

    /// <summary>
    /// Runs before each render that follows a parameter update. The keys are the English sentences
    /// themselves, which the standard localizer returns unchanged when no translation exists.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (ShowCreateMessage)
        {
            NoSubOrgsMessage = Loc["There are no sub organizations yet. Create one to get started."];
        }
        else
        {
            NoSubOrgsMessage = Loc["There are no sub organizations yet."];
        }
    }
}
