/*
 * Renders the header organization switcher: a dropdown toggle showing the current organization
 * name, a menu listing the tenant's top-level organization and its sub-organizations, and a
 * refresh button. All data comes from the shared IAppState. The component loads user info on init
 * and re-renders whenever AppState raises its organization events or the browser location changes.
 * Picking another organization stores its id, refreshes user info, runs cleanup and force-reloads
 * the current URI.
 */
using Api.Client.Factories;
using BlazorSharedUI;
using Blazored.LocalStorage;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

namespace BlazorForNative.Components.Layout.OrgSwitch;

public class HeaderUserBlazor : ComponentBase, System.IDisposable
{
	[Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }

	[Inject] private BaseClientFactory ClientFactory { get; set; }
	[Inject] private ILocalStorageService localStorage { get; set; }
	[Inject] private IAppState AppState { get; set; }
	[Inject] private NavigationManager Nav { get; set; }
	
	[CascadingParameter] public IModalService Modal { get; set; }

	/// <summary>
	/// CSS added after the component's markup: it positions the toggle's caret and truncates long
	/// organization names in the dropdown with an ellipsis.
	/// </summary>
	private const string HeaderStyles =
		"<style>\r\n\r\n" +
		"\t.first-level-dropdown-toggle::after {\r\n" +
		"\tposition: absolute;\r\n" +
		"\tleft: 80%;\r\n" +
		"\tmargin-top: 0.7em;\r\n" +
		"\t}\r\n\r\n" +
		"\t.dropdown-item {\r\n" +
		"\t\twhite-space: nowrap; /* Prevent text from wrapping */\r\n" +
		"\t\toverflow: hidden; /* Hide overflowing text */\r\n" +
		"\t\ttext-overflow: ellipsis; /* Add \"...\" to indicate overflow */\r\n" +
		"\t\twidth: 100%; /* Set width to the dropdown container */\r\n" +
		"\t\tbox-sizing: border-box; /* Ensure padding and borders are included in the width */\r\n" +
		"\t\tdisplay: block;\r\n" +
		"\t}\r\n\r\n" +
		"</style>";

	/// <summary>
	/// Asks the factory for a client on every access; nothing is cached in this component.
	/// </summary>
	protected Api.Client.IClient ApiClient
	{
		get
		{
			return ClientFactory.GetClient();
		}
	}

	/// <summary>
	/// Nesting is closed by hand, so each CloseElement pairs with the most recent open element. The
	/// four closes just before the styles end the btn-group, its parent div, the col div and the
	/// outer flex div, in that order.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "d-flex align-items-center");
		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "col");
		builder.OpenElement(4, "div");
		builder.OpenElement(5, "div");
		builder.AddAttribute(6, "class", "btn-group");

		builder.OpenElement(7, "button");
		builder.AddAttribute(8, "class", "btn dropdown-toggle-split");
		builder.AddAttribute(9, "type", "button");
		builder.AddAttribute(10, "data-toggle", "dropdown");
		// The toggle is disabled on admin pages and whenever AppState turns organization switching
		// off.
		builder.AddAttribute(11, "disabled", AppState.IsAdminPage() || AppState.orgSwitchIsDisabled);
		builder.AddAttribute(12, "aria-expanded", "false");
		builder.AddAttribute(13, "style", "max-width:500px; border-color:rgba(0,0,0,.15); border-radius:4px;margin-right:30px;");
		builder.OpenElement(14, "div");
		builder.AddAttribute(15, "class", "container-fullwidth");
		builder.OpenElement(16, "div");
		builder.AddAttribute(17, "class", "row flex-nowrap");
		builder.AddAttribute(18, "style", "padding-left: 16px; padding-right: 16px");
		builder.OpenElement(19, "div");
		builder.AddAttribute(20, "class", "col");
		builder.OpenElement(21, "div");
		builder.AddAttribute(22, "class", "row");
		// CurrentTenant and CurrentOrganization may be missing, so they are read null-safely.
		if (!AppState.IsAdminPage() && AppState.CurrentUserInfoModel != null)
		{
			builder.OpenElement(23, "span");
			builder.AddAttribute(24, "class", "text-melnelix-blue text-nowrap");
			builder.AddContent(25, AppState.CurrentUserInfoModel.CurrentTenant?.CurrentOrganization?.Name);
			builder.CloseElement();
		}
		builder.CloseElement();
		builder.CloseElement();
		// The caret icon is drawn only outside admin pages.
		if (!AppState.IsAdminPage())
		{
			builder.AddMarkupContent(26, "<div class=\"col-1 align-items-center align-self-center\"><i class=\"fa fa-angle-down\"></i></div>");
		}
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(27, "div");
		builder.AddAttribute(28, "class", "dropdown-menu");
		builder.AddAttribute(29, "style", "width:100%; max-height: calc(100vh - 200px); overflow-y: auto;");
		builder.AddAttribute(30, "disable", AppState.orgSwitchIsDisabled);
		// Until user info exists the menu is an empty div. The render after OnInitializedAsync
		// completes sees the loaded value.
		if (AppState.CurrentUserInfoModel != null)
		{
			builder.AddMarkupContent(31, "<ul class=\"dropdown-header\" style=\"text-align: left;\">Organization</ul>");
			if (AppState.CurrentUserInfoModel.CurrentTenant != null)
			{
				var tenant = AppState.CurrentUserInfoModel.CurrentTenant;
				// The top-level entry is active with no click handler when the tenant's Id equals
				// the current organization's Id. Otherwise it is clickable and switches to
				// TopLevelOrgId. A missing current organization makes the comparison false, so the
				// entry becomes clickable.
				if (tenant.Id == AppState.CurrentUserInfoModel.CurrentTenant.CurrentOrganization?.Id)
				{
					builder.OpenElement(32, "li");
					builder.OpenElement(33, "h6");
					builder.AddAttribute(34, "class", "dropdown-item active font-weight-bolder");
					builder.AddAttribute(35, "title", tenant.Name);
					builder.AddContent(36, tenant.Name);
					builder.CloseElement();
					builder.CloseElement();
				}
				else
				{
					builder.OpenElement(37, "li");
					builder.OpenElement(38, "h6");
					builder.AddAttribute(39, "class", "dropdown-item font-weight-bolder");
					builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChangeOrganization(tenant.TopLevelOrgId)));
					builder.AddAttribute(41, "title", tenant.Name);
					builder.AddContent(42, tenant.Name);
					builder.CloseElement();
					builder.CloseElement();
				}

				builder.AddMarkupContent(43, "<li><hr class=\"dropdown-divider\"></li>");
				builder.AddMarkupContent(44, "<ul class=\"dropdown-header\" style=\"text-align: left;\">Sub-Organization</ul>");

				foreach (var org in AppState.CurrentUserInfoModel.CurrentTenant.Organizations)
				{
					// Skips the top-level organization because it is already listed above the
					// divider.
					if (org.Id == tenant.TopLevelOrgId)
					{
						continue;
					}

					// The current sub-organization is marked active and gets no click handler, so
					// selecting it again does nothing.
					if (org.Id == AppState.CurrentUserInfoModel.CurrentTenant.CurrentOrganization?.Id)
					{
						builder.OpenElement(45, "li");
						builder.OpenElement(46, "a");
						builder.AddAttribute(47, "class", "dropdown-item active");
						builder.AddAttribute(48, "aria-current", "true");
						builder.AddAttribute(49, "style", "padding-left: 24px;");
						builder.AddAttribute(50, "title", org.Name);
						builder.AddContent(51, org.Name);
						builder.CloseElement();
						builder.CloseElement();
					}
					else
					{
						builder.OpenElement(52, "li");
						builder.OpenElement(53, "a");
						builder.AddAttribute(54, "class", "dropdown-item");
						builder.AddAttribute(55, "style", "padding-left: 24px;");
						// The foreach variable is fresh on each iteration, so each handler
						// captures its own org.
						builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChangeOrganization(org.Id)));
						builder.AddAttribute(57, "title", org.Name);
						builder.AddContent(58, org.Name);
						builder.CloseElement();
						builder.CloseElement();
					}
				}
			}
		}
		builder.CloseElement();

		builder.OpenElement(59, "div");
		builder.OpenElement(60, "button");
		builder.AddAttribute(61, "disabled", AppState.orgSwitchIsDisabled);
		// Reloads the current page without changing organization.
		builder.AddAttribute(62, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => RefreshPage()));
		builder.AddAttribute(63, "class", "exo-700 pl-3 btn btn-download");
		builder.AddMarkupContent(64, "<i class=\"fas fa-sync\"></i>");
		builder.CloseElement();
		builder.CloseElement();

		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(65, HeaderStyles);
	}

	/// <summary>
	/// Handlers are subscribed here and unsubscribed in Dispose. User info is loaded
	/// only if it is not already present.
	/// </summary>
	protected override async Task OnInitializedAsync()
	{
		// Subscribing before the await lets events raised during loading already trigger
		// re-renders.
		AppState.OrgIdUpdated += RefreshComponent;
		AppState.OrgSwitcherUpdated += RefreshComponent;
		Nav.LocationChanged += LocationChanged;
		await AppState.GetUserInfoIfNull();
	}

	/// <summary>
	/// Without these removals, AppState and NavigationManager would keep this disposed component
	/// reachable and keep calling StateHasChanged on it.
	/// </summary>
	public void Dispose()
	{
		AppState.OrgIdUpdated -= RefreshComponent;
		AppState.OrgSwitcherUpdated -= RefreshComponent;
		Nav.LocationChanged -= LocationChanged;
	}


	/// <summary>
	/// Re-renders on navigation because values read from AppState during render, such as
	/// IsAdminPage, may differ on the new page.
	/// </summary>
	void LocationChanged(object? sender, LocationChangedEventArgs e)
	{
		StateHasChanged();
	}

	void RefreshComponent()
	{
		StateHasChanged();
	}

	/// <summary>
	/// Navigates to the authentication/logout path through the WebAssembly authentication
	/// navigation helper.
	/// </summary>
	void BeginSignOut(MouseEventArgs args)
	{
		Nav.NavigateToLogout("authentication/logout");
	}

	/// <summary>
	/// Cleanup is awaited first because the forced reload discards the running app.
	/// </summary>
	protected async Task RefreshPage()
	{
		await AppState.CleanupBeforeReload();
		Nav.NavigateTo(Nav.Uri, true);
	}

	/// <summary>
	/// A null id does nothing. The id is stored before user info is refreshed and cleanup runs. The
	/// full reload of the current URI comes last, after all three awaits finish.
	/// </summary>
	private async Task ChangeOrganization(int? orgId)
	{
		if (orgId.HasValue)
		{
			await AppState.SetOrgId(orgId.Value);
			await AppState.RefreshUserInfo();
			await AppState.CleanupBeforeReload();
			Nav.NavigateTo(Nav.Uri, true);
		}
	}
	/// <summary>
	/// Resets the stored organization id, then navigates to admin/orgs under the base URI without
	/// forcing a reload.
	/// </summary>
	private async Task GoToSuperuserPanel()
	{
		await AppState.ResetOrgId();
		Nav.NavigateTo(Nav.BaseUri + "admin/orgs");
	}
}
