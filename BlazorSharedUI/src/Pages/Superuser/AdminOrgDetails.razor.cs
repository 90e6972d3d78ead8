/*
 * Shows a superuser page for one organization, chosen by the integer in the route.
 * OnInitializedAsync fetches the tenant detail once through the API client. Until that returns, or
 * if it throws (which is only logged), tenantDetail stays null and only the style block renders.
 * Once it is loaded, the page shows the top organization's name, a details form, and tables of
 * sub-organizations and users. The form's two callbacks either open an organization modal or
 * switch the current organization by storing its id in local storage, the static client OrgId and
 * app state, and then navigating to the organization settings page.
 */
#region Using Directives

using System;
using System.Linq;
using System.Threading.Tasks;

using Api.Client;
using Api.Client.Factories;

using BlazorSharedUI.Components;
using BlazorSharedUI.Models;
using BlazorSharedUI.Shared;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

using Serilog;

using Blazored.LocalStorage;

using Blazored.Modal;
using Blazored.Modal.Services;

#endregion

namespace BlazorSharedUI.Pages.Superuser
{
    [Authorize]
    [Route("/admin/orgs/{OrganizationId:int}")]
    public class AdminOrgDetails : ComponentBase
    {
        /// <summary>
        /// Static, so one logger tagged with this type is shared by every instance of the page.
        /// </summary>
        private static readonly ILogger logger = Log.ForContext<AdminOrgDetails>();

        /// <summary>
        /// The factory is asked for a client on each property access, so every API call here uses
        /// whatever client the factory returns at that moment.
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();

        [Inject]
        private IStringLocalizer<SharedResource> SharedLoc { get; set; }

        [Inject]
        private ILocalStorageService localStorage { get; set; }

        [Inject] private BaseClientFactory ClientFactory { get; set; }

        [Inject] private IAppState AppState { get; set; }

        [Inject] private IJSRuntime JSRuntime { get; set; }

        [CascadingParameter] public IModalService Modal { get; set; }

        [Inject] private IStringLocalizer<AdminOrgDetails> Loc { get; set; }

        [Inject]
        private NavigationManager Nav { get; set; }

        /// <summary>
        /// Null until Tenant_GetDetailAsync succeeds; both the render guard and the
        /// null-conditionals in GoToOrgClicked depend on this.
        /// </summary>
        private TenantDetailModel tenantDetail;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Without this guard, TopOrg, SubOrgs and Users would be dereferenced on the first
            // render, which happens before the awaited fetch completes; ComponentBase renders
            // again once OnInitializedAsync finishes.
            if (tenantDetail != null)
            {
                // Sequence numbers are fixed literals per call site so the diff can match frames
                // between renders; they must stay unique and increasing within this method, and
                // gaps such as 7, 14 and 18 are allowed.
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "p-5");

                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "row");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "exo-500 font-size-40");
                builder.AddContent(6, tenantDetail.TopOrg.Name);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "row");
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "exo-500 font-size-16 p-1");
                builder.AddMarkupContent(12, "<i class=\"fas fa-map-marker-alt p-1\"></i>");
                // The location and plan badge are fixed localizer keys and are not read from
                // tenantDetail.
                builder.AddContent(13, Loc["Arizona, USA"].Value);
                builder.CloseElement();
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "badge-green");
                builder.AddContent(17, Loc["Cloud Pro"].Value);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "pt-3");
                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "row");

                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "col-4 mr-1");
                builder.OpenComponent<OrganizationDetailsForm>(25);
                // Creating the callbacks with this as receiver makes the page re-render after each
                // handler completes.
                builder.AddAttribute(26, "OnEditDetailsClicked", EventCallback.Factory.Create(this, EditDetailsClicked));
                builder.AddAttribute(27, "OnGoToOrgClicked", EventCallback.Factory.Create(this, GoToOrgClicked));
                builder.AddAttribute(28, "Org", tenantDetail.TopOrg);
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "col");

                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "row");
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", " exo-600 font-size-24");
                builder.AddContent(36, Loc["Sub Organizations"].Value);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "row");
                builder.OpenComponent<SubOrganizationsTable>(40);
                // ToList builds a new list on every render, so the child table receives a fresh
                // list instance each time the page renders.
                builder.AddAttribute(41, "AllTableData", tenantDetail.SubOrgs.ToList());
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "row");
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", " exo-600 font-size-24");
                builder.AddContent(47, SharedLoc["Users"].Value);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(49, "div");
                builder.AddAttribute(50, "class", "row");
                builder.OpenComponent<UsersTable>(51);
                builder.AddAttribute(52, "AllTableData", tenantDetail.Users.ToList());
                builder.AddAttribute(53, "ShowActions", false);
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            // Emitted outside the guard, so the badge-green and modal card classes exist while
            // loading as well as after.
            builder.AddMarkupContent(54, "<style>\r\n    .custom-modal-ft-card {\r\n        background-color: #fff0;\r\n        border: 1px solid #fff0;\r\n        box-shadow: 0 2px 2px rgba(0,0,0,0);\r\n    }\r\n\r\n    .badge-green {\r\n        color: #FFF;\r\n        font-size: 12px;\r\n        background-color: #018737;\r\n        border-radius: 8px;\r\n        padding-top: 0.2rem;\r\n        padding-bottom: 0.2rem;\r\n        padding-left: 1rem;\r\n        padding-right: 1rem;\r\n    }\r\n</style>");
        }

        /// <summary>
        /// Opens CreateOrganizationModal with no parameters and waits for it to close; the result
        /// is not read and tenantDetail is not refetched, so StateHasChanged redraws the same data.
        /// </summary>
        private async Task EditDetailsClicked()
        {
            ModalOptions options = new()
            {
                Position = ModalPosition.Custom,
                PositionCustomClass = "custom-modal-position",
            };


            ModalResult result = await Modal.Show<CreateOrganizationModal>("", options).Result;

            StateHasChanged();

        }

        [Parameter]
        public int OrganizationId { get; set; }

        protected override async Task OnInitializedAsync()
        {
            logger.Information("Loading Page");

            try
            {
                // Any exception is caught below, and only its message is logged at Debug, leaving
                // tenantDetail null and the page blank apart from styles.
                tenantDetail = await ApiClient.Tenant_GetDetailAsync(OrganizationId);
            }
            catch (Exception ex)
            {
                logger.Debug(ex.Message);
            }

            logger.Information("Loaded Page");
        }

        /// <summary>
        /// If tenantDetail is null, local storage and app state receive 0 while IClient.OrgId
        /// becomes null; with TopOrg.Id 42, storage and app state get 42 and OrgId gets "42".
        /// </summary>
        private async Task GoToOrgClicked()
        {
            await localStorage.SetItemAsync("orgId", tenantDetail?.TopOrg.Id ?? 0);

            // OrgId is static on IClient, so this value is shared by every client instance, not
            // only the one this page uses.
            Api.Client.IClient.OrgId = tenantDetail?.TopOrg.Id.ToString();

            await AppState.RefreshUserInfo();
            // Client-side navigation (no forced reload, history entry kept); the following
            // SetOrgId call runs only after navigation has been started.
            Nav.NavigateTo(Nav.BaseUri + "settings/organization", false, false);
            await AppState.SetOrgId(tenantDetail?.TopOrg.Id ?? 0);
        }
    }
}
