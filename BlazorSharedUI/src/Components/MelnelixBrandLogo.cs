/*
 * Renders a brand link as an anchor whose content depends on whether a logo URL is given. With a
 * logo, it shows an image styled by the elevation and image-effect descriptions, then the child
 * content in a text span. Without one, it shows only the text span, offset by a fixed inline left
 * margin.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Blazor.AdminLte;
using Api.Client;

namespace BlazorSharedUI.Components;

[Authorize]
public class MelnelixBrandLogo: ComponentBase
{
	[Parameter] public string Link { get; set; } = "#";
	[Parameter] public string Logo { get; set; }
	[Parameter] public RenderFragment ChildContent { get; set; }
	[Parameter] public Elevation Elevation { get; set; }
	[Parameter] public ImageEffect ImageEffect { get; set; }
	[Parameter] public string LogoClass { get; set; }
	/// <summary>
	/// Both computed properties read the StyleAttribute description of the chosen enum value, and
	/// the image's class list concatenates those descriptions.
	/// </summary>
	private string elevation => Elevation.GetDescription<StyleAttribute>();
	private string imageEffect => ImageEffect.GetDescription<StyleAttribute>();

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "a");
		builder.AddAttribute(1, "href", Link);
		builder.AddAttribute(2, "class", "brand-link " + LogoClass);
		// A null, empty or whitespace-only Logo counts as absent, so only the text span is
		// rendered.
		if (!string.IsNullOrWhiteSpace(Logo))
		{
			builder.OpenElement(3, "img");
			builder.AddAttribute(4, "src", Logo);
			builder.AddAttribute(5, "alt", "Logo");
			builder.AddAttribute(6, "class", "brand-image " + imageEffect + " " + elevation + " ");
			builder.CloseElement();
			builder.OpenElement(8, "span");
			builder.AddAttribute(9, "class", "brand-text font-weight-light");
			builder.AddContent(10, ChildContent);
			builder.CloseElement();
		}
		else
		{
			builder.OpenElement(11, "span");
			builder.AddAttribute(12, "style", "margin-left: 56px");
			builder.AddAttribute(13, "class", "brand-text font-weight-light");
			builder.AddContent(14, ChildContent);
			builder.CloseElement();
		}
		builder.CloseElement();
	}

}
