/*
 * Renders a fixed promotional panel: an icon, one line stating the storage years of the basic
 * plan, and an underlined link to the site root offering an upgrade. Both text lines come from the
 * localizer and are formatted with a number, and a style block for the panel's classes follows the
 * markup.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace BlazorSharedUI.Shared;

[Authorize]
public class Upsell : ComponentBase
{
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "d-flex align-items-center upsell-panel p-2");
		builder.AddMarkupContent(2, "<div class=\"col-1 m-1\"><i class=\"fas fa-bolt fa-lg yellow-icon\"></i></div>");

		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "class", "col");

		builder.OpenElement(5, "div");
		builder.AddAttribute(6, "class", "row mr-1");
		builder.OpenElement(7, "span");
		builder.AddAttribute(8, "class", "upsell-text");
		// The localizer indexer with an argument formats the resource string with it, so a "{0}"
		// placeholder in the value becomes 3.
		builder.AddContent(9, Loc["Cloud Basic years of storage", 3].Value);
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(11, "div");
		builder.AddAttribute(12, "class", "row mr-1");
		builder.OpenElement(13, "a");
		builder.AddAttribute(14, "class", "exo-600 text-melnelix-black upsell-text upsell-link");
		// The link always points to the application root; no plan or upgrade page is named in the
		// URL.
		builder.AddAttribute(15, "href", "/");
		builder.AddContent(16, Loc["Upgrade to Cloud Pro years of storage", 30].Value);
		builder.CloseElement();
		builder.CloseElement();

		builder.CloseElement();
		builder.CloseElement();

		// Inline styles give the panel rounded corners and a background, color the icon, keep the
		// text on one line with overflow scrolling, and underline the link.
		builder.AddMarkupContent(18, "<style>\r\n\t.upsell-panel {\r\n\t\tborder-radius: 16px;\r\n\t\tbackground-color: #F2F4F8;\r\n\t}\r\n\r\n\t.yellow-icon {\r\n\t\tcolor: #FAC032;\r\n\t}\r\n\r\n\t.upsell-text {\r\n\t\tfont-size: 13px;\r\n\t\toverflow: auto;\r\n\t\twhite-space: nowrap;\r\n\t}\r\n\r\n\t.upsell-link {\r\n\t\ttext-decoration: underline;\r\n\t}\r\n</style>");
	}

	[Inject] IStringLocalizer<Upsell> Loc { get; set; }
}
