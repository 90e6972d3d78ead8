/*
 * Renders a superuser page for searching users. Each keystroke in the search box stores the text
 * and rebuilds the result list, and the render tree shows either a prompt or one card per result.
 * Results live in SearchData, which RefreshSearchData replaces as a whole before calling
 * StateHasChanged. Blank input gives an empty list, and any other text gives the same two fixed
 * entries, the second marked as blocked. A blocked entry gets a button that opens a confirmation
 * modal, and confirming it leads back to RefreshSearchData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Api.Client;
using Api.Client.Factories;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using BlazorSharedUI.Shared;
using Serilog;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

namespace BlazorSharedUI.Pages.Superuser
{
    [Authorize]
    [Route("/admin/search")]
    public class AdminSearchUsers : ComponentBase
    {

        /// <summary>
        /// Static, so one Serilog logger tagged with this component type is shared by every
        /// instance of the page.
        /// </summary>
        static readonly ILogger logger = Log.ForContext<AdminSearchUsers>();


        /// <summary>
        /// Asks the factory for a client on every access rather than keeping one in a field.
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();

        /// <summary>
        /// Comes from an ancestor's cascading value rather than from injection, so
        /// ShowUnblockUserModal needs such an ancestor to be present.
        /// </summary>
        [CascadingParameter] public IModalService Modal { get; set; }

        [Inject] private BaseClientFactory ClientFactory { get; set; }
        [Inject] private IAppState AppState { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        [Inject] private NavigationManager Nav { get; set; }


        /// <summary>
        /// The sequence numbers are fixed per source position, so every card in the loop reuses 18
        /// to 57. Blazor's diff matches elements by these numbers, which is why they stay constants
        /// instead of counting up per result.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "p-5");
            builder.AddMarkupContent(2, "<h1>Search Users</h1>\r\n    ");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "my-2");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "form-group col-4");
            builder.AddMarkupContent(7, "<label class=\"text-melnelix-grey exo-400\" for=\"inputSearch\">Search User</label>\r\n            ");
            builder.OpenElement(8, "input");
            builder.AddAttribute(9, "type", "text");
            builder.AddAttribute(10, "class", "form-control radius-8");
            builder.AddAttribute(11, "id", "inputSearch");
            builder.AddAttribute(12, "placeholder", "Search");
            // oninput fires on every character, so each keystroke stores the text and reruns the
            // search; it does not wait for blur or Enter.
            builder.AddAttribute(13, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, args => UpdateSearchString((string)args.Value)));
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(14, "\r\n\r\n        ");

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "m-1");
            // SearchData is null before the first keystroke and empty after the box is cleared,
            // and both cases show the prompt.
            if (SearchData == null || SearchData.Count == 0)
            {
                builder.AddMarkupContent(17, "<span>Type a name or phone number to search for matching users.</span>");
            }
            else
            {
                foreach (var result in SearchData)
                {
                    builder.OpenElement(18, "div");
                    builder.AddAttribute(19, "class", "card p-2");

                    builder.OpenElement(20, "div");
                    builder.AddAttribute(21, "class", "my-1");
                    builder.AddMarkupContent(22, "<span>Id</span>\r\n                            ");
                    builder.OpenElement(23, "h5");
                    // The int Id is passed to AddContent, which writes it into the h5 as text.
                    builder.AddContent(24, result.userInfo.Id);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(25, "\r\n                        ");

                    builder.OpenElement(26, "div");
                    builder.AddAttribute(27, "class", "my-1");
                    builder.AddMarkupContent(28, "<span>First Name</span>\r\n                            ");
                    builder.OpenElement(29, "h5");
                    builder.AddContent(30, result.userInfo.FirstName);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(31, "\r\n                        ");

                    builder.OpenElement(32, "div");
                    builder.AddAttribute(33, "class", "my-1");
                    builder.AddMarkupContent(34, "<span>Last Name</span>\r\n                            ");
                    builder.OpenElement(35, "h5");
                    builder.AddContent(36, result.userInfo.LastName);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(37, "\r\n                        ");

                    builder.OpenElement(38, "div");
                    builder.AddAttribute(39, "class", "my-1");
                    builder.AddMarkupContent(40, "<span>Tenant</span>\r\n                            ");
                    builder.OpenElement(41, "h5");
                    // Each result must carry a CurrentTenant, because its Name is read with no
                    // null check.
                    builder.AddContent(42, result.userInfo.CurrentTenant.Name);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(43, "\r\n                        ");

                    // These two rows are fixed markup that shows an ellipsis for every result; no
                    // field of the result is read here.
                    builder.AddMarkupContent(44, "<div class=\"my-1\"><span>Email</span>\r\n                            <h5>...</h5></div>\r\n                        ");
                    builder.AddMarkupContent(45, "<div class=\"my-1\"><span>Phone</span>\r\n                            <h5>...</h5></div>\r\n                        ");

                    builder.OpenElement(46, "div");
                    builder.AddAttribute(47, "class", "my-1");
                    builder.AddMarkupContent(48, "<span>Communication Status</span>\r\n                            ");
                    builder.OpenElement(49, "h5");
                    // CommunicationNotes defaults to an empty string, so a result without notes
                    // renders an empty h5 rather than null content.
                    builder.AddContent(50, result.CommunicationNotes);
                    builder.CloseElement();
                    builder.AddMarkupContent(51, "\r\n                            <br>");
                    if (result.IsBlockedFromComms)
                    {
                        builder.AddMarkupContent(52, "<h5>User is on blocklist</h5>\r\n                                ");
                        builder.OpenElement(53, "button");
                        // The lambda captures the foreach variable, which C# makes fresh on each
                        // pass, so each button passes its own card's user Id.
                        builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowUnblockUserModal(result.userInfo.Id)));
                        builder.AddAttribute(55, "class", "exo-700 btn btn-melnelix-default");
                        builder.AddContent(56, "Remove from block list");
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.AddMarkupContent(57, "<h5>User is not on blocklist</h5>");
                    }
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnParametersSetAsync()
        {
        }
        /// <summary>
        /// One row of search output: the user's details plus the blocklist flag and notes that the
        /// card shows.
        /// </summary>
        public class UserSearchResult
        {
            public UserInfoModel userInfo;
            public bool IsBlockedFromComms;
            public string CommunicationNotes = "";
        }

        /// <summary>
        /// Null until the first input event, and after that it holds the raw text exactly as typed.
        /// </summary>
        string SearchString
        {
            get;
            set;
        }

        /// <summary>
        /// The text must be stored before the refresh, because RefreshSearchData reads SearchString
        /// rather than taking a parameter.
        /// </summary>
        async Task UpdateSearchString(string newValue)
        {
            SearchString = newValue;
            await RefreshSearchData();
        }

        /// <summary>
        /// Replaced by a new list on every refresh and never changed in place, so the render loop
        /// always iterates a whole list.
        /// </summary>
        List<UserSearchResult> SearchData
        {
            get;
            set;
        }

        /// <summary>
        /// Shows a localized Cancel button next to a fixed "Unblock" label, and acts only when the
        /// result is not marked cancelled.
        /// </summary>
        async Task ShowUnblockUserModal(int userId)
        {
            // Modal parameters
            var parameters = new ModalParameters();
            parameters.Add(nameof(ConfirmModal.Title), "Unblock user?");
            parameters.Add(nameof(ConfirmModal.CancelButtonText), $"{SharedLoc["Cancel"].Value}");
            parameters.Add(nameof(ConfirmModal.ConfirmButtonText), "Unblock");

            //Modal options
            var options = new ModalOptions()
            {
                HideCloseButton = true,
                Position = ModalPosition.Top
            };
            // The Result task completes when the modal closes, so execution waits here until the
            // user chooses.
            var modalResult = await Modal.Show<ConfirmModal>("", parameters, options).Result;
            if (!modalResult.Cancelled)
            {
                // On confirm, control passes to RemoveUserFromBlockList; on cancel, SearchData is
                // left exactly as it was.
                RemoveUserFromBlockList(userId);
            }
        }

        /// <summary>
        /// userId is not read here; the method only reruns RefreshSearchData, so the list is
        /// rebuilt from the current SearchString.
        /// </summary>
        async Task RemoveUserFromBlockList(int userId)
        {
            RefreshSearchData();
        }

        async Task RefreshSearchData()
        {
            // Whitespace counts as blank, so "   " clears the results just as an empty box does.
            if (String.IsNullOrWhiteSpace(SearchString))
            {
                SearchData = new List<UserSearchResult>();
            }
            else
            {
                // Any text that is not blank, such as "a" or "zzz", yields these same two entries.
                // The second sets IsBlockedFromComms, so only its card shows the unblock button.
                SearchData = new List<UserSearchResult>
                {
                    new UserSearchResult{userInfo = new UserInfoModel
                    {
                        Id = 518,
                        FirstName = "Alex",
                        LastName = "Sample",
                        CurrentTenant = new TenantSelectModel { Name = "Sample Clinic" }
                    }},
                    new UserSearchResult{userInfo = new UserInfoModel
                    {
                        Id = 347,
                        FirstName = "Melnelix",
                        LastName = "User",
                        CurrentTenant = new TenantSelectModel { Name = "Sample Clinic" }
                    }, IsBlockedFromComms = true }
                };
            }
            // Asks for a re-render so that the new list appears even when this runs outside a UI
            // event, as on the confirm path after the modal closes.
            StateHasChanged();
        }
    }
}
