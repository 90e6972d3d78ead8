/*
 * Renders a searchable table of team members, with a button to add members and a per-row remove
 * button. The parent supplies the full list in AllTableData. Typing in the search box filters it
 * into TableData by a case-insensitive match on first or last name, and the render loop walks
 * TableData. Each parameter update reapplies the filter and fetches the current user's id, so that
 * user's row gets no remove button. Removal asks for confirmation in a modal, deletes the member's
 * user context in the app state's organization, then invokes OnDeleteUserClicked so the parent can
 * supply fresh data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Api.Client;
using Api.Client.Factories;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace BlazorSharedUI.Components
{
	[Authorize]
	public class AdminTeamMemberTable : ComponentBase
	{
		[CascadingParameter] public IModalService Modal { get; set; } = default!;
		[Parameter] public EventCallback OnAddTeamMemberModalClicked { get; set; }
		[Parameter] public EventCallback OnDeleteUserClicked { get; set; }
		[Parameter] public List<TeamMemberModel> AllTableData { get; set; } = new();
		/// <summary>
		/// Asks the factory for a client on every access rather than holding one.
		/// </summary>
		protected IClient ApiClient => ClientFactory.GetClient();
		/// <summary>
		/// Null until the first refresh; the render step falls back to AllTableData while it is
		/// null.
		/// </summary>
		List<TeamMemberModel>? TableData { get; set; }
		List<string> selectedItems = new List<string>();
		private string? SearchString { get; set; }
		/// <summary>
		/// Holds 0 until the user info call completes, so early renders compare each row's Id
		/// against 0.
		/// </summary>
		public int currentuserid { get; set; }

		/// <summary>
		/// The tree is built by hand, so each sequence number must stay fixed to its source
		/// position for Blazor's diffing. The row loop reuses 56–90 for every member.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "row");
			builder.OpenElement(2, "div");
			builder.AddAttribute(3, "class", "col-8");
			builder.OpenElement(4, "div");
			builder.AddAttribute(5, "class", "form-row");
			builder.OpenElement(6, "div");
			builder.AddAttribute(7, "class", "form-group col-4");
			builder.OpenElement(8, "label");
			builder.AddAttribute(9, "class", "text-melnelix-grey exo-400");
			builder.AddAttribute(10, "for", "inputSearch");
			builder.AddContent(11, Loc["Search For Users"].Value);
			builder.CloseElement();
			builder.AddMarkupContent(12, "\r\n\t\t\t\t");
			builder.OpenElement(13, "input");
			builder.AddAttribute(14, "type", "text");
			builder.AddAttribute(15, "class", "form-control radius-8");
			builder.AddAttribute(16, "id", "inputSearch");
			builder.AddAttribute(17, "placeholder", "Search");
			// Fires on every keystroke. A null value becomes an empty string, and an empty search
			// still filters: members whose first and last names are both null drop out.
			builder.AddAttribute(18, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => UpdateSearchString((string?)e.Value ?? string.Empty)));
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(19, "\r\n\t");
			builder.OpenElement(20, "div");
			builder.AddAttribute(21, "class", "col-4 d-flex justify-content-end pb-3 pt-4");
			builder.OpenElement(22, "button");
			// Only forwards the click to the parent; this component opens no add dialog itself.
			builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddTeamMemberModalClicked));
			builder.AddAttribute(24, "class", "exo-700 btn btn-melnelix-secondary");
			builder.AddMarkupContent(25, "<i class=\"fas fa-plus\"></i>  ");
			builder.AddContent(26, Loc["Add Team Member"].Value);
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(27, "\r\n");

			builder.OpenElement(28, "div");
			builder.AddAttribute(29, "class", "w-100 card radius-8 shadow");
			builder.AddAttribute(30, "style", "min-height: 10rem; width: 800px;");
			builder.OpenElement(31, "table");
			builder.AddAttribute(32, "id", "datatable");
			builder.AddAttribute(33, "class", "table radius-8");
			builder.OpenElement(34, "thead");
			builder.AddAttribute(35, "class", "bg-gray-light");
			builder.OpenElement(36, "tr");
			builder.OpenElement(37, "th");
			builder.AddAttribute(38, "class", "exo-600");
			builder.AddContent(39, SharedLoc["Name"].Value);
			builder.CloseElement();
			builder.AddMarkupContent(40, "\r\n\t\t\t\t");
			builder.OpenElement(41, "th");
			builder.AddAttribute(42, "class", "exo-600");
			builder.AddContent(43, SharedLoc["Role"].Value);
			builder.CloseElement();
			builder.AddMarkupContent(44, "\r\n\t\t\t\t");
			builder.OpenElement(45, "th");
			builder.AddAttribute(46, "class", "exo-600");
			builder.AddContent(47, Loc["DateAdded"].Value);
			builder.CloseElement();
			builder.AddMarkupContent(48, "\r\n\t\t\t\t");
			builder.OpenElement(49, "th");
			builder.AddAttribute(50, "class", "exo-600");
			builder.AddContent(51, Loc["Last Active"].Value);
			builder.CloseElement();
			builder.AddMarkupContent(52, "\r\n\t\t\t\t");
			builder.AddMarkupContent(53, "<th class=\"exo-600\">&nbsp;</th>");
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(54, "\r\n\t\t");
			builder.OpenElement(55, "tbody");

			// Shows the full list when nothing has been filtered yet, or when the filtered list is
			// empty with no search text while the full list has members. A non-empty search that
			// matches nothing keeps the table empty.
			if (TableData == null || (TableData.Count == 0 && AllTableData.Count != 0 && string.IsNullOrEmpty(SearchString)))
			{
				TableData = AllTableData;
			}

			foreach (var member in TableData)
			{
				builder.OpenElement(56, "tr");
				builder.OpenElement(57, "td");
				builder.OpenElement(58, "div");
				builder.AddAttribute(59, "class", "d-flex align-items-center");
				builder.OpenElement(60, "div");
				builder.AddAttribute(61, "class", "image-cropper");
				// Members without a profile image id get a fixed placeholder picture.
				if (member.ProfileImageId.HasValue)
				{
					var imageUrl = AppState.GetImageUrl(member.ProfileImageId.Value);
					builder.OpenElement(62, "img");
					builder.AddAttribute(63, "src", imageUrl);
					builder.AddAttribute(64, "class", "rounded");
					builder.CloseElement();
				}
				else
				{
					builder.AddMarkupContent(65, "<img src=\"../dist/img/user8-128x128.jpg\" class=\"rounded\">");
				}
				builder.CloseElement();
				builder.AddMarkupContent(66, "\r\n\t\t\t\t\t\t\t");
				builder.OpenElement(67, "div");
				builder.AddAttribute(68, "class", "col");
				builder.OpenElement(69, "span");
				builder.AddAttribute(70, "class", "exo-600 text-melnelix-black");
				builder.AddContent(71, member.FirstName);
				builder.AddContent(72, " ");
				builder.AddContent(73, member.LastName);
				builder.CloseElement();
				builder.AddMarkupContent(74, "<br>\r\n\t\t\t\t\t\t\t\t");
				builder.OpenElement(75, "span");
				builder.AddAttribute(76, "class", "text-melnelix-grey");
				builder.AddContent(77, member.Email);
				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();
				builder.AddMarkupContent(78, "\r\n\t\t\t\t\t");
				builder.OpenElement(79, "td");
				builder.AddContent(80, member.Role);
				builder.CloseElement();
				builder.AddMarkupContent(81, "\r\n\t\t\t\t\t");
				builder.OpenElement(82, "td");
				// A null Created leaves the cell empty. Otherwise the value is shown in local time
				// as month/day/year with a 12-hour clock and an AM/PM marker.
				builder.AddContent(83, member.Created?.ToLocalTime().ToString("MM/dd/yyyy hh:mm tt"));
				builder.CloseElement();
				builder.AddMarkupContent(84, "\r\n\t\t\t\t\t");
				builder.AddMarkupContent(85, "<td>\r\n\t\t\t\t\t\t-\r\n\t\t\t\t\t</td>\r\n\t\t\t\t\t");
				builder.OpenElement(86, "td");
				// The signed-in user cannot remove themselves, so their row gets no button.
				if (member.Id != currentuserid)
				{
					builder.OpenElement(87, "button");
					// Each foreach iteration has its own member variable, so every button removes
					// its own row.
					builder.AddAttribute(88, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenRemoveTeamMemberModal(member)));
					builder.AddAttribute(89, "class", "exo-700 pl-3 btn btn-edit");
					builder.AddMarkupContent(90, "<i class=\"fas fa-trash-alt\"></i>");
					builder.CloseElement();
				}
				builder.CloseElement();
				builder.CloseElement();
			}

			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
		}

		/// <summary>
		/// The filter is reapplied before the await so that the render triggered during the await
		/// already uses the new AllTableData.
		/// </summary>
		protected override async Task OnParametersSetAsync()
		{
			RefreshTableData();
			currentuserid = (await ApiClient.User_UserInfoAsync()).Id;
		}

		public int? OrgId;
		private void GetOrgId()
		{
			OrgId = AppState.OrgId;
		}

		private void UpdateSearchString(string newValue)
		{
			SearchString = newValue;
			RefreshTableData();
		}

		/// <summary>
		/// With no search text, TableData is the same list object as AllTableData, not a copy.
		/// </summary>
		private void RefreshTableData()
		{
			TableData = AllTableData;

			if (SearchString != null)
			{
				// Both sides are lowercased, so a search for "an" matches a first name "Dana" or a
				// last name "Tran". Email is not searched.
				TableData = TableData.Where(td => (td.FirstName != null && td.FirstName.ToLower().Contains(SearchString.ToLower())) || ((td.LastName != null && td.LastName.ToLower().Contains(SearchString.ToLower())))).ToList();
			}
		}

		/// <summary>
		/// Shows the DangerModal with the member's name and email. Nothing is deleted unless the
		/// user confirms.
		/// </summary>
		private async Task OpenRemoveTeamMemberModal(TeamMemberModel member)
		{
			var parameters = new ModalParameters();
			parameters.Add("Title", "Remove Team Member");
			parameters.Add("Body", $"Are you sure you want to remove {member.FirstName + " " + member.LastName + "(" + member.Email + ")"} ? This teammate will lose all access to your organization.");

			parameters.Add("CancelButtonText", "Cancel");
			parameters.Add("ConfirmButtonText", "Remove");

			var options = new ModalOptions()
			{
				HideCloseButton = true,
				Position = ModalPosition.Middle
			};

			var form = Modal.Show<BlazorSharedUI.Shared.DangerModal>("", parameters, options);
			// Awaiting Result suspends this handler until the modal closes.
			var result = await form.Result;

			if (!result.Cancelled)
			{
				// Rereads the organization from app state at confirmation time, not when the
				// component loaded.
				GetOrgId();
				var memberId = member.Id;

				if (OrgId.HasValue)
				{
					var memberinfo = await ApiClient.User_GetUserContextIdAsync(memberId, OrgId.Value);
					// A context id of -1 means the member has no context in this organization;
					// nothing is deleted and the parent is not notified.
					if (memberinfo.UserContextId != -1)
					{
						await ApiClient.User_DeleteUserContextAsync(memberinfo.UserContextId);
						// The table is rebuilt from AllTableData, which this component does not
						// change; the parent is told of the delete and supplies new data.
						RefreshTableData();
						await OnDeleteUserClicked.InvokeAsync();
					}
				}
				else{
				// Raised only after the user has confirmed, when app state holds no organization.
				throw new Exception("OrgId is null, cannot remove team member.");
			}
			}
		}

        /// <summary>
        /// SharedLoc supplies the shared column headers Name and Role; Loc supplies this table's
        /// own strings.
        /// </summary>
        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; } = null!;
		[Inject] private BaseClientFactory ClientFactory { get; set; } = null!;
		[Inject] IAppState AppState { get; set; } = null!;
		[Inject] private IStringLocalizer<TeamMemberTable> Loc { get; set; } = null!;
    }
}
