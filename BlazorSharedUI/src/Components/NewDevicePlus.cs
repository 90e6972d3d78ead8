/*
 * Renders a placeholder card with a large circular "+" button and a localized "New Device" caption
 * beneath it. A click is forwarded to the parent's OnAddClicked. The component keeps no state, and
 * its inline style block shapes the button into a circle.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace BlazorSharedUI.Components
{
	[Authorize]
	public class NewDevicePlus : ComponentBase
	{
		[Inject] private IStringLocalizer<NewDevicePlus> Loc { get; set; }

		#region Parameters
		/// <summary>
		/// The click is wrapped with this as receiver, so the card re-renders after the parent's
		/// handler finishes.
		/// </summary>
		[Parameter] public EventCallback OnAddClicked { get; set; }
		#endregion

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "card-size-default");

			builder.OpenElement(2, "div");
			// The column flex with centring on both axes places the button and caption in the
			// middle of the card.
			builder.AddAttribute(3, "class", "h-100 d-flex flex-column align-items-center justify-content-center");

			builder.OpenElement(4, "button");
			builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddClicked));
			builder.AddAttribute(6, "class", "btn btn-white-circle text-melnelix-black shadow mb-3");
			builder.AddContent(7, "+");
			builder.CloseElement();

			builder.AddMarkupContent(8, "\n\t\t");

			builder.OpenElement(9, "h5");
			builder.AddAttribute(10, "class", "exo-600 text-melnelix-black text-center");
			builder.AddContent(11, Loc["New Device"].Value);
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();

			builder.AddMarkupContent(12, "\n\n");
			// Equal 8rem width and height with a 100% border radius produce a circle. The block is
			// repeated for each card instance.
			builder.AddMarkupContent(13,
				"<style>\n" +
				"\t.btn-white-circle {\n" +
				"\t\tbackground-color: #FDFDFD;\n" +
				"\t\tborder-color: transparent;\n" +
				"\t\twidth: 8rem;\n" +
				"\t\theight: 8rem;\n" +
				"\t\tborder-radius: 100%;\n" +
				"\t\tfont-size: 75px;\n" +
				"\t}\n" +
				"</style>");
		}
	}
}
