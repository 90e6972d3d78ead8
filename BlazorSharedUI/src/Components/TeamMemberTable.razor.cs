/*
 * Renders a searchable team member table for an organization, with an add button and per-row
 * remove buttons shown only to admins. The parent supplies the full list in AllTableData.
 * RefreshTableData copies or filters that list into TableData, which BuildRenderTree draws, so
 * every search keystroke and every removal goes through that method before the next render.
 * OnParametersSetAsync refreshes the list, loads the current user info through AppState, and
 * records currentuserid and OrgId for the remove flow. Removal asks for confirmation in a modal,
 * looks up the member's user context for OrgId, deletes it through the API client and drops the
 * member from AllTableData.
 */
using Api.Client;
using Api.Client.Factories;
using Blazored.Modal;
using Blazored.Modal.Services;
using BlazorSharedUI.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Localization;
using Serilog;

namespace BlazorSharedUI.Components
{
	[Authorize]
	public class TeamMemberTable : ComponentBase
	{

		#region Properties

		[Inject]
		private IStringLocalizer<SharedResource> SharedLoc { get; set; }

		[Inject] private BaseClientFactory ClientFactory { get; set; }

		/// <summary>
		/// A client is requested from the factory on every access to this property, so each API
		/// call below makes its own GetClient call.
		/// </summary>
		protected IClient ApiClient => ClientFactory.GetClient();

		/// <summary>
		/// Supplied by an enclosing cascading modal host; OpenRemoveTeamMemberModal shows both of
		/// its dialogs through it.
		/// </summary>
		[CascadingParameter]
		public IModalService Modal { get; set; }

		[Parameter]
		public EventCallback OnAddTeamMemberModalClicked { get; set; }

		/// <summary>
		/// Owned by the parent; removal mutates this same list in place, so the parent's list loses
		/// the member too.
		/// </summary>
		[Parameter]
		public List<TeamMemberModel> AllTableData { get; set; }

		[Inject]
		private IAppState AppState { get; set; }

		[Inject]
		private IStringLocalizer<TeamMemberTable> Loc { get; set; }

		/// <summary>
		/// The rows actually drawn: either AllTableData itself or a new filtered list built by
		/// RefreshTableData.
		/// </summary>
		private List<TeamMemberModel>? TableData { get; set; }  
		private string? SearchString { get; set; }

		private List<string> selectedItems = new List<string>();

		/// <summary>
		/// Rows whose Id equals this value get no remove button; it is set from AppState in
		/// OnParametersSetAsync.
		/// </summary>
		public int currentuserid { get; set; }

		/// <summary>
		/// Copied from AppState by GetOrgId; removal needs it to look up the member's user context.
		/// </summary>
		public int? OrgId;

		#endregion

		#region Rendering

		/// <summary>
		/// Renders the search bar, the add button and the team member table
		/// </summary>
		/// <param name="builder">render tree builder</param>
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
			// Fires on every keystroke, not only on change; the value is cast to string and the
			// table is re-filtered before the re-render that follows the event.
			builder.AddAttribute(18, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, args => UpdateSearchString((string)args.Value)));
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();

			// Only admins see the add button; clicking it just invokes the parent's callback, so
			// the parent decides what happens.
			if (AppState.checkRoleAuthorization(RoleType.Admin))
			{
				builder.OpenElement(19, "div");
				builder.AddAttribute(20, "class", "col-4 d-flex justify-content-end pb-3 pt-4");
				builder.OpenElement(21, "button");
				builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddTeamMemberModalClicked));
				builder.AddAttribute(23, "class", "exo-700 btn btn-melnelix-secondary");
				builder.AddMarkupContent(24, "<i class=\"fas fa-plus\"></i>  ");
				builder.AddContent(25, Loc["Add Team Member"].Value);
				builder.CloseElement();
				builder.CloseElement();
			}

			builder.CloseElement();
			builder.AddMarkupContent(26, "\r\n");

			builder.OpenElement(27, "div");
			builder.AddAttribute(28, "class", "w-100 card radius-8 shadow");
			builder.AddAttribute(29, "style", "min-height: 10rem; width: 800px;");
			builder.OpenElement(30, "table");
			builder.AddAttribute(31, "id", "datatable");
			builder.AddAttribute(32, "class", "table radius-8");

			builder.OpenElement(33, "thead");
			builder.AddAttribute(34, "class", "bg-gray-light");
			builder.OpenElement(35, "tr");
			builder.OpenElement(36, "th");
			builder.AddAttribute(37, "class", "exo-600");
			builder.AddContent(38, SharedLoc["Name"].Value);
			builder.CloseElement();
			builder.AddMarkupContent(39, "\r\n\t\t\t\t");
			builder.OpenElement(40, "th");
			builder.AddAttribute(41, "class", "exo-600");
			builder.AddContent(42, SharedLoc["Role"].Value);
			builder.CloseElement();
			builder.AddMarkupContent(43, "\r\n\t\t\t\t");
			builder.OpenElement(44, "th");
			builder.AddAttribute(45, "class", "exo-600");
			builder.AddContent(46, Loc["DateAdded"].Value);
			builder.CloseElement();
			builder.AddMarkupContent(47, "\r\n\t\t\t\t");
			builder.OpenElement(48, "th");
			builder.AddAttribute(49, "class", "exo-600");
			builder.AddContent(50, Loc["Last Active"].Value);
			builder.CloseElement();
			builder.AddMarkupContent(51, "\r\n\t\t\t\t");
			builder.AddMarkupContent(52, "<th class=\"exo-600\">&nbsp;</th>");
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(53, "\r\n\t\t");

			builder.OpenElement(54, "tbody");
			// Because && binds tighter than ||, a null TableData always falls back to
			// AllTableData, while an empty TableData falls back only when AllTableData has rows
			// and no search text is set. Example: the first refresh ran on an empty list and the
			// parent then filled AllTableData; with no search, the empty TableData is replaced by
			// the full list here.
			if (TableData == null || TableData.Count() == 0 && AllTableData.Count() != 0 && (SearchString == "" || SearchString == null))
			{
				TableData = AllTableData;
			}
			foreach (var member in TableData)
			{
				// Sequence numbers are fixed literals, so every row reuses the same 55 to 89
				// range; with no key set, the diff matches rows by their position.
				builder.OpenElement(55, "tr");

				builder.OpenElement(56, "td");
				builder.OpenElement(57, "div");
				builder.AddAttribute(58, "class", "d-flex align-items-center");
				builder.OpenElement(59, "div");
				builder.AddAttribute(60, "class", "image-cropper");
				// A stored profile image is resolved to a URL through AppState; without one, a
				// fixed placeholder image is shown.
				if (member.ProfileImageId.HasValue)
				{
					string imageUrl = AppState.GetImageUrl(member.ProfileImageId.Value);
					builder.OpenElement(61, "img");
					builder.AddAttribute(62, "src", imageUrl);
					builder.AddAttribute(63, "class", "rounded");
					builder.CloseElement();
				}
				else
				{
					builder.AddMarkupContent(64, "<img src=\"../dist/img/user8-128x128.jpg\" class=\"rounded\">");
				}
				builder.CloseElement();
				builder.AddMarkupContent(65, "\r\n\t\t\t\t\t\t\t");
				builder.OpenElement(66, "div");
				builder.AddAttribute(67, "class", "col");
				builder.OpenElement(68, "span");
				builder.AddAttribute(69, "class", "exo-600 text-melnelix-black");
				builder.AddContent(70, member.FirstName);
				builder.AddContent(71, " ");
				builder.AddContent(72, member.LastName);
				builder.CloseElement();
				builder.AddMarkupContent(73, "<br>\r\n\t\t\t\t\t\t\t\t");
				builder.OpenElement(74, "span");
				builder.AddAttribute(75, "class", "text-melnelix-grey");
				builder.AddContent(76, member.Email);
				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();
				builder.AddMarkupContent(77, "\r\n\t\t\t\t\t");

				builder.OpenElement(78, "td");
				builder.AddContent(79, member.Role);
				builder.CloseElement();
				builder.AddMarkupContent(80, "\r\n\t\t\t\t\t");

				builder.OpenElement(81, "td");
				// A null Created date renders an empty cell; otherwise the time is converted to
				// local time and shown as two-digit month/day/year with a 12-hour clock and AM/PM.
				builder.AddContent(82, member.Created?.ToLocalTime().ToString("MM/dd/yyyy hh:mm tt"));
				builder.CloseElement();
				builder.AddMarkupContent(83, "\r\n\t\t\t\t\t");
				// The Last Active column always shows a dash in this table.
				builder.AddMarkupContent(84, "<td>\r\n\t\t\t\t\t\t-\r\n\t\t\t\t\t</td>\r\n\t\t\t\t\t");

				builder.OpenElement(85, "td");
				// The remove button appears only for admins and never on the row whose Id matches
				// currentuserid.
				if (AppState.checkRoleAuthorization(RoleType.Admin) && member.Id != currentuserid)
				{
					builder.OpenElement(86, "button");
					// Each foreach iteration has its own member variable, so each button's lambda
					// opens the dialog for its own row.
					builder.AddAttribute(87, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenRemoveTeamMemberModal(member)));
					builder.AddAttribute(88, "class", "exo-700 pl-3 btn btn-edit");
					builder.AddMarkupContent(89, "<i class=\"fas fa-trash-alt\"></i>");
					builder.CloseElement();
				}
				builder.CloseElement();

				builder.CloseElement();
			}
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();
		}

		#endregion Rendering

		#region Life Cycle Methods

		/// <summary>
		/// Async Component method called when page params are set
		/// </summary>
		protected override async Task OnParametersSetAsync()
		{
			// The table is refreshed before the await, so new parameter data is shown even if
			// loading user info is slow.
			RefreshTableData();
			await this.AppState.GetUserInfoIfNull();

			if (this.AppState.CurrentUserInfoModel != null)
			{
				this.currentuserid = this.AppState.CurrentUserInfoModel.CurrentTenant.Id;
			}
			GetOrgId();
		}

		#endregion Life Cycle Methods

		#region Methods

		/// <summary>
		/// Method to get the user org Id
		/// </summary>
		private void GetOrgId()
		{
			OrgId = AppState.OrgId;
		}


		/// <summary>
		/// Method to update the search string
		/// </summary>
		/// <param name="newValue">new input of string</param>
		private void UpdateSearchString(string newValue)
		{
			// An empty string is stored as is; RefreshTableData then keeps every member with a
			// non-null first or last name, since every string contains the empty string.
			SearchString = newValue;
			RefreshTableData();
		}

		/// <summary>
		/// Method to update table data to reflect actually added changes
		/// </summary>
		private void RefreshTableData()
		{
			// TableData starts as the same list object as AllTableData and is replaced by a new
			// list only when a search string is set.
			TableData = AllTableData;
			if (SearchString != null)
			{
				// Matching lower-cases both sides and tests first and last name separately. A
				// search for "ann" matches any name containing "ann" in any letter case. A query
				// spanning both names, such as "ann s", matches nothing because each name is
				// tested alone. Members with both names null never match.
				TableData = TableData.Where(td => (td.FirstName != null && td.FirstName.ToLower().Contains(SearchString.ToLower())) || (td.LastName != null && td.LastName.ToLower().Contains(SearchString.ToLower()))).ToList();
			}
		}
		#endregion Methods


		/// <summary>
		/// Method to open delete/remove the user
		/// </summary>
		/// <param name="member">Team Member</param>
		/// <exception cref="Exception"></exception>
		private async Task OpenRemoveTeamMemberModal(TeamMemberModel member)
		{

			// The current user is fetched from the API on each click, separately from
			// currentuserid, and the self-check below compares against this fresh Id.
			UserInfoModel currentUser = await ApiClient.User_UserInfoAsync();


			// Trying to remove oneself shows an information modal with only an OK button and
			// deletes nothing.
			if (member.Id == currentUser.Id)
			{
				var parameters = new ModalParameters();
				parameters.Add("Title", "Remove Team Member");
				parameters.Add("Body", $"As a member, you can not remove yourself from the team");
				parameters.Add("OkButtonText", "Ok");
				var options = new ModalOptions()
				{
					HideCloseButton = true,
					Position = ModalPosition.Middle
				};
				var removeTeammate = Modal.Show<RemoveSelfDangerModal>("", parameters, options);

				// The result is awaited only so the method ends when the dialog closes; it is not
				// inspected.
				var result = await removeTeammate.Result;

			}
			else
			{
				var parameters = new ModalParameters();
				parameters.Add("Title", "Remove Team Member");
				parameters.Add("Body", $"Are you sure you want to remove {member.FirstName} {member.LastName}({member.Email}) ? This teammate will lose all access to your organization.");
				parameters.Add("CancelButtonText", "Cancel");
				parameters.Add("ConfirmButtonText", "Remove");
				var options = new ModalOptions()
				{
					HideCloseButton = true,
					Position = ModalPosition.Middle
				};
				var removeMemberModal = Modal.Show<DangerModal>("", parameters, options);
				var result = await removeMemberModal.Result;
				// Any cancel, including dismissing the dialog, skips the removal entirely.
				if (!result.Cancelled)
				{
					// OrgId is re-read from AppState at confirm time, not taken from the value
					// saved on the last parameter set.
					GetOrgId();
					int userId = member.Id;
					if (OrgId.HasValue)
					{
						// Removal takes two API calls: this lookup maps the member and
						// organization to a context id, and the delete below removes that context.
						UserContextInfoModel context = await ApiClient.User_GetUserContextIdAsync(userId, OrgId.Value);


						// A context id of -1 skips the delete and leaves the table unchanged.
						if (context.UserContextId != -1)
						{
							await ApiClient.User_DeleteUserContextAsync(context.UserContextId);
							// The removed member leaves AllTableData and the filtered list.
							AllTableData.Remove(member);
							RefreshTableData();
						}
					}
					else
					{
						// This exception leaves the click handler after the user has already
						// confirmed, and nothing is deleted.
						throw new Exception("OrgId is null, cannot remove team member.");
					}
				}
			}
		}
	}



	
}
