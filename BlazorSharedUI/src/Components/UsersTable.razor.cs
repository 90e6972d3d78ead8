/*
 * Renders a read-only table of tenant users supplied by the parent in AllTableData, one row per
 * user in list order. When ShowActions is set, an Actions header and an empty cell in every row
 * are added together. Header and row column counts therefore stay equal: five columns without
 * actions, six with. A null list renders only the header.
 */
using Api.Client;
using Api.Client.Factories;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Localization;

namespace BlazorSharedUI.Components
{
	[Authorize]
	public class UsersTable : ComponentBase
	{

		#region Properties

		[Parameter]
		public List<TenantDetailUserModel> AllTableData { get; set; }

		/// <summary>
		/// Adds the Actions column; its cells are rendered empty here.
		/// </summary>
		[Parameter]
		public bool ShowActions { get; set; }

		#endregion

		#region Injected Services

		[Inject]
		private IStringLocalizer<SharedResource> SharedLoc { get; set; }

		[Inject]
		private IStringLocalizer<UsersTable> Loc { get; set; }

		#endregion Injected Services

		#region Rendering

		/// <summary>
		/// Renders the table of tenant users
		/// </summary>
		/// <param name="builder">render tree builder</param>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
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
			builder.AddMarkupContent(12, "\r\n\t\t\t\t");
			builder.OpenElement(13, "th");
			builder.AddAttribute(14, "class", "exo-600");
			builder.AddContent(15, SharedLoc["Role"].Value);
			builder.CloseElement();
			builder.AddMarkupContent(16, "\r\n\t\t\t\t");
			builder.OpenElement(17, "th");
			builder.AddAttribute(18, "class", "exo-600");
			builder.AddContent(19, Loc["Date Added"].Value);
			builder.CloseElement();
			builder.AddMarkupContent(20, "\r\n\t\t\t\t");
			builder.OpenElement(21, "th");
			builder.AddAttribute(22, "class", "exo-600");
			builder.AddContent(23, Loc["Last Active"].Value);
			builder.CloseElement();
			if (ShowActions)
			{
				builder.OpenElement(24, "th");
				builder.AddAttribute(25, "class", "exo-600");
				builder.AddContent(26, SharedLoc["Actions"].Value);
				builder.CloseElement();
			}
			// A trailing empty header cell is always added; each row adds matching cells.
			builder.AddMarkupContent(27, "<th class=\"exo-600\">&nbsp;</th>");
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(28, "\r\n\t\t");

			builder.OpenElement(29, "tbody");
			// A null list leaves the body empty instead of throwing, the same result an empty list
			// gives.
			if (AllTableData != null)
			{
				foreach (var user in AllTableData)
				{
					builder.OpenElement(30, "tr");

					builder.OpenElement(31, "td");
					builder.OpenElement(32, "div");
					builder.AddAttribute(33, "class", "d-flex align-items-center");
					// Every row uses the same placeholder image; no per-user image is looked up.
					builder.AddMarkupContent(34, "<div class=\"image-cropper\"><img src=\"../dist/img/user8-128x128.jpg\" class=\"rounded\"></div>\r\n\t\t\t\t\t\t\t\t");
					builder.OpenElement(35, "div");
					builder.AddAttribute(36, "class", "col");
					builder.OpenElement(37, "span");
					builder.AddAttribute(38, "class", "exo-600 text-melnelix-black");
					builder.AddContent(39, user.FirstName);
					builder.AddContent(40, " ");
					builder.AddContent(41, user.LastName);
					builder.CloseElement();
					// Only the name is shown beside the image; unlike the team member table, there
					// is no email line.
					builder.AddMarkupContent(42, "<br>");
					builder.CloseElement();
					builder.CloseElement();
					builder.CloseElement();
					builder.AddMarkupContent(43, "\r\n\t\t\t\t\t\t");

					builder.OpenElement(44, "td");
					builder.AddContent(45, user.Role);
					builder.CloseElement();
					builder.AddMarkupContent(46, "\r\n\t\t\t\t\t\t");

					builder.OpenElement(47, "td");
					// DateAdded is non-nullable and is formatted as stored, without conversion to
					// local time.
					builder.AddContent(48, user.DateAdded.ToString("MM/dd/yyyy hh:mm tt"));
					builder.CloseElement();
					builder.AddMarkupContent(49, "\r\n\t\t\t\t\t\t");

					builder.OpenElement(50, "td");
					// A null LastActive shows a dash instead of an empty cell.
					builder.AddContent(51, user.LastActive?.ToString("MM/dd/yyyy hh:mm tt") ?? "-");
					builder.CloseElement();
					// Must stay in step with the header check above; dropping either side shifts
					// every later cell under the wrong heading.
					if (ShowActions)
					{
						builder.OpenElement(52, "td");
						builder.CloseElement();
					}
					builder.AddMarkupContent(53, "<td>&nbsp;</td>");

					builder.CloseElement();
				}
			}
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();
		}

		#endregion Rendering

	}
}
