/*
 * Draws the app shell in code: the current page either fills the whole view or sits in a content
 * wrapper beside a navbar and a sidebar menu. BuildRenderTree picks the mode from the current URI
 * through IsPageNoNavs. It then hands RenderNavBar and RenderSideBar to the layout components as
 * child fragments, and RenderSideBarMenu builds its entries from the static SideBarGroup and
 * SideBarLink fragment helpers. Each parameter update clears the shared left-navbar content, and
 * every render pushes the fixed-layout flags to the layout manager.
 */
using Blazor.AdminLte;
using BlazorSharedUI;
using BlazorSharedUI.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Microsoft.Maui.Controls;
using System.Security.Claims;
using Blazored.Modal;
using Blazored.Modal.Services;

namespace BlazorForNative.Components.Layout;

public class MainLayout : LayoutComponentBase
{
	/// <summary>
	/// Cascaded from an ancestor; the null-forgiving default means it can only be used once a
	/// cascading value supplies it, as in the release notes dialog.
	/// </summary>
	[CascadingParameter] public IModalService Modal { get; set; } = default!;

	[Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
	[Inject] private IStringLocalizer<MainLayout> Loc { get; set; }
	/// <summary>
	/// Shared holder whose content field fills the left part of the navbar; OnParametersSet resets
	/// it.
	/// </summary>
	[Inject] private NavBarLeftInjectableMenu navBarLeftInjectableMenu { get; set; }
	[Inject] private ILayoutManager layoutManager { get; set; }
	[Inject] private IJSRuntime JS { get; set; }
	[Inject] private NavigationManager Nav { get; set; }

	/// <summary>
	/// Page-wide CSS added once at the end of the tree, after the root div, so it is emitted in
	/// both the bare and the full layout.
	/// </summary>
	private const string LayoutStyles =
		"<style>\r\n" +
		"    .melnelix-primary {\r\n" +
		"        background-color: #002449;\r\n" +
		"    }\r\n\r\n" +
		"    .icon-grey {\r\n" +
		"        color: grey;\r\n" +
		"    }\r\n\r\n" +
		"    .font-size-14 {\r\n" +
		"        font-size: 14px;\r\n" +
		"    }\r\n\r\n" +
		"    .font-size-16 {\r\n" +
		"        font-size: 16px;\r\n" +
		"    }\r\n" +
		"</style>";

	/// <summary>
	/// Sequence numbers are fixed literals per call site so the renderer's diff can match frames
	/// between renders. Number 2 and numbers 3 to 8 sit in opposite branches and never appear
	/// together.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class");
		// Bare mode: Body alone, with no navbar, sidebar or wrapper.
		if (IsPageNoNavs())
		{
			builder.AddContent(2, Body);
		}
		else
		{
			builder.OpenComponent<NavBar>(3);
			builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderNavBar);
			builder.CloseComponent();

			builder.OpenComponent<SideBarContainer>(5);
			builder.AddAttribute(6, "ChildContent", (RenderFragment)RenderSideBar);
			builder.CloseComponent();

			builder.OpenComponent<ContentWrapper>(7);
			// Body is wrapped in an inline fragment, which gets its own sequence space, so
			// numbering restarts at 0.
			builder.AddAttribute(8, "ChildContent", (RenderFragment)(content => content.AddContent(0, Body)));
			builder.CloseComponent();
		}
		builder.CloseElement();
		builder.AddMarkupContent(9, LayoutStyles);
	}

	/// <summary>
	/// The left side shows whatever fragment the injected menu holds, which is null right after
	/// OnParametersSet. The right side always holds the organization switcher component.
	/// </summary>
	private void RenderNavBar(RenderTreeBuilder builder)
	{
		builder.OpenComponent<NavBarLeft>(0);
		builder.AddAttribute(1, "ChildContent", (RenderFragment)(left => left.AddContent(0, navBarLeftInjectableMenu.content)));
		builder.CloseComponent();

		builder.OpenComponent<NavBarRight>(2);
		builder.AddAttribute(3, "ChildContent", (RenderFragment)(right =>
		{
			right.OpenComponent<BlazorForNative.Components.Layout.OrgSwitch.HeaderUserBlazor>(0);
			right.CloseComponent();
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// Sidebar column: a brand logo linking to the dashboard, followed by the menu tree that
	/// RenderSideBarMenu builds.
	/// </summary>
	private void RenderSideBar(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "melnelix-primary");

		builder.OpenComponent<BlazorSharedUI.Components.MelnelixBrandLogo>(2);
		builder.AddComponentParameter(3, "Link", "/dashboard");
		builder.AddComponentParameter(4, "LogoClass", "bg-melnelix-primary");
		builder.AddComponentParameter(5, "Logo", "_content/BlazorSharedUI/Melnelix-white.svg");
		builder.CloseComponent();

		builder.OpenComponent<SideBar>(6);
		builder.AddAttribute(7, "ChildContent", (RenderFragment)(sideBar =>
		{
			sideBar.OpenComponent<SideBarMenu>(0);
			sideBar.AddAttribute(1, "ChildContent", (RenderFragment)RenderSideBarMenu);
			sideBar.CloseComponent();
		}));
		builder.CloseComponent();

		builder.CloseElement();
	}

	/// <summary>
	/// Menu order follows sequence numbers 0 to 7: the fit test group, three top-level links, the
	/// validation group, the settings group, a divider and a help link. Each group's item lambda is
	/// a separate fragment, so its numbering restarts at 0.
	/// </summary>
	private void RenderSideBarMenu(RenderTreeBuilder builder)
	{
		builder.AddContent(0, SideBarGroup("fas fa-chart-pie", Loc["fit tests"], items =>
		{
			items.AddContent(0, SideBarLink("/newfittest", "fas fw", "Run Fit Test"));
			items.AddContent(1, SideBarLink("/dashboard", "fas fw", "Fit Test History"));
		}));

		builder.AddContent(1, SideBarLink("/devices", "fas fa-laptop", SharedLoc["Devices"]));
		builder.AddContent(2, SideBarLink("/people", "fas fa-users", SharedLoc["People"]));
		builder.AddContent(3, SideBarLink("/realtime", "fas fa-chart-bar", SharedLoc["RealTime"]));

		builder.AddContent(4, SideBarGroup("fas fa-check-square", Loc["Validation Check"], items =>
		{
			items.AddContent(0, SideBarLink("/validation", "fas fw", Loc["Run Validation"]));
			items.AddContent(1, SideBarLink("/validationHistory", "fas fw", Loc["Validation History"]));
		}));

		builder.AddContent(5, SideBarGroup("fas fa-cog", Loc["Settings"], items =>
		{
			items.AddContent(0, SideBarLink("/settings/operator", "fas fw", SharedLoc["Operator"]));
			items.AddContent(1, SideBarLink("/settings/organization", "fas fw", Loc["Organization"]));
			items.AddContent(2, SideBarLink("/importdata", "fas fw", Loc["Data Management"]));
			items.AddContent(3, SideBarLink("/settings/respirators", "fas fw", "Respirators"));
			items.AddContent(4, SideBarLink("/settings/customprotocols", "fas fw", Loc["Protocols"]));
		}));

		builder.OpenComponent<DropdownDivider>(6);
		builder.CloseComponent();

		builder.AddContent(7, SideBarLink("https://vendor.example/contact/", "fas fa-question-circle", Loc["Help"]));
	}

	/// <summary>
	/// Returns a deferred fragment: icon, title and items are captured and only rendered when the
	/// tree view renders it. The title is wrapped as a fragment because it is passed to the tree
	/// view as render content.
	/// </summary>
	private static RenderFragment SideBarGroup(string icon, string title, RenderFragment items) => builder =>
	{
		builder.OpenComponent<SideBarTreeView>(0);
		builder.AddComponentParameter(1, "Icon", icon);
		builder.AddAttribute(2, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(0, title)));
		builder.AddAttribute(3, "Items", items);
		builder.CloseComponent();
	};

	/// <summary>
	/// Same pattern for a single entry: Link and Icon go in as component parameters and the text as
	/// child content.
	/// </summary>
	private static RenderFragment SideBarLink(string link, string icon, string text) => builder =>
	{
		builder.OpenComponent<SideBarMenuItem>(0);
		builder.AddComponentParameter(1, "Link", link);
		builder.AddComponentParameter(2, "Icon", icon);
		builder.AddAttribute(3, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, text)));
		builder.CloseComponent();
	};

	/// <summary>
	/// Runs before the render that follows each parameter change, so that render draws the navbar
	/// with the menu content set to null.
	/// </summary>
	protected override void OnParametersSet()
	{
		navBarLeftInjectableMenu.SetContent(null);
	}

	/// <summary>
	/// Re-applies the layout flags after every render, not only the first: the footer scrolls while
	/// the navbar and sidebar stay fixed.
	/// </summary>
	protected override void OnAfterRender(bool isFirstRender)
	{
		layoutManager.IsFooterFixed = false;
		layoutManager.IsNavBarFixed = true;
		layoutManager.IsSideBarFixed = true;

		base.OnAfterRender(isFirstRender);
	}
	

	private bool IsPageNoNavs()
	{
		return Nav.Uri.ToLower().Contains("onboarding") ||
			   Nav.Uri.ToLower().Contains("nomembership") ||
			   Nav.Uri.ToLower().Contains("authentication") ||
			   Nav.Uri.ToLower().Contains("invitelink") ||
			   Nav.Uri == Nav.BaseUri;
	}

	/// <summary>
	/// Builds modal parameters with a title, a subtitle, an HTML list body and close-button text,
	/// shows InfoModal centered, and passes an empty string as the modal's own title argument.
	/// </summary>
	private void ShowReleaseNotesModal()
	{
		var currentReleaseNotesVersion = "1.1.1";
		var currentReleaseNotesDate = "June 2, 2024";
		var currentReleaseNotesMessages = 
			"<ul>" +
				"<li>Fixed an issue preventing some JSON files from importing</li>" +
				"<br/>" +
				"<li>Added support for scheduling fit tests</li>" +
				"<br/>" +
				"<li>Added more custom data fields to the People sections</li>" +
				"<br/>" +
			"</ul>";

		var parameters = new ModalParameters();

		parameters.Add("Title", $"Release Notes {currentReleaseNotesVersion}");
		parameters.Add("Subtitle", $"Updated {currentReleaseNotesDate}");
		parameters.Add("Body", currentReleaseNotesMessages);
		parameters.Add("CloseButtonText", "DONE");

		var options = new ModalOptions()
		{				
			Position = ModalPosition.Middle
		};

		Modal.Show<InfoModal>(String.Empty, parameters, options);
	}

	private bool isPageAdmin()
	{
		return Nav.Uri.ToLower().Contains("admin");
	}
}
