/*
 * Renders a card for one external integration: a logo, a title, a share message, a last-sync line,
 * and a button row whose content depends on IsConnected. When connected, the card shows sync and
 * upload buttons plus a status badge; otherwise it shows a single connect button. Every button
 * forwards its click straight to a parent-supplied EventCallback, and all displayed values come
 * from parameters. A style block positions the badge absolutely within the card, which is itself
 * marked position: relative.
 */
using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace BlazorSharedUI.Components
{
    [Authorize]
    public class IntegrationsCard : ComponentBase
    {
        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        [Inject] private IStringLocalizer<IntegrationsCard> Loc { get; set; }

        #region Parameters
        [Parameter] public EventCallback OnSyncClicked { get; set; }
        [Parameter] public EventCallback OnUploadClicked { get; set; }
        [Parameter] public EventCallback OnConnectClicked { get; set; }
        [Parameter] public EventCallback OnDisconnectClicked { get; set; }
        [Parameter] public string Title { get; set; }
        [Parameter] public string LogoUrl { get; set; }
        [Parameter] public bool IsConnected { get; set; }
        /// <summary>
        /// Null hides the last-sync line; any value is shown in the current culture's short date
        /// and short time ("g") format.
        /// </summary>
        [Parameter] public DateTimeOffset? LastSync { get; set; }
        /// <summary>
        /// Disables both connected-state buttons together; the connect button ignores it.
        /// </summary>
        [Parameter] public bool DisableSync { get; set; } = false;
        #endregion

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "p-3 bg-white radius-8 card-size-small shadow");
            builder.AddAttribute(2, "style", "position: relative;");

            builder.OpenElement(3, "div");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "mb-3");
            builder.OpenElement(6, "img");
            builder.AddAttribute(7, "src", LogoUrl);
            builder.AddAttribute(8, "style", "height: 2.4rem; width: 2.4rem;");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(9, "\n        ");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "mb-3");
            builder.OpenElement(12, "h2");
            builder.AddContent(13, Title);
            builder.CloseElement();
            builder.AddMarkupContent(14, "\n            ");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "font-size-14");
            builder.AddContent(17, Loc["ShareMessage"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(18, "\n            ");
            builder.OpenElement(19, "div");
            // Uses invisible rather than omitting the element, so the card keeps the same height
            // whether or not a sync time exists.
            builder.AddAttribute(20, "class", "font-size-14 " + (LastSync is null ? "invisible" : "visible"));
            builder.AddContent(21, Loc["Last Synced"].Value);
            builder.AddContent(22, ": ");
            // The null-conditional call yields null when LastSync is null, and AddContent renders
            // nothing for null. The label and colon still exist but are hidden by the class above.
            builder.AddContent(23, LastSync?.ToString("g"));
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            builder.AddMarkupContent(24, "\n    ");

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "mb-3");
            if (IsConnected)
            {
                builder.OpenElement(27, "button");
                // Wraps the parent's callback with this as receiver, so this card re-renders after
                // the parent handler runs. The MouseEventArgs are not passed on.
                builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSyncClicked));
                builder.AddAttribute(29, "class", "btn btn-melnelix-secondary");
                // Blazor renders a boolean attribute only when the value is true and omits it when
                // false, so false leaves the button enabled.
                builder.AddAttribute(30, "disabled", DisableSync);
                builder.AddContent(31, Loc["Sync"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(32, "\n            ");
                builder.OpenElement(33, "button");
                builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnUploadClicked));
                builder.AddAttribute(35, "class", "btn btn-melnelix-secondary");
                builder.AddAttribute(36, "disabled", DisableSync);
                builder.AddContent(37, Loc["Sync Tests"].Value);
                builder.CloseElement();
            }
            else
            {
                // The connect branch uses its own sequence range, 38–41, so toggling IsConnected
                // swaps whole buttons.
                builder.OpenElement(38, "button");
                builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnConnectClicked));
                builder.AddAttribute(40, "class", "btn btn-melnelix-primary");
                builder.AddContent(41, SharedLoc["Connect"].Value);
                builder.CloseElement();
            }
            builder.CloseElement();

            // The badge sits after the button row but is placed in the top-right corner by the
            // absolute positioning in the style block.
            if (IsConnected)
            {
                builder.OpenElement(42, "div");
                builder.AddAttribute(43, "class", "integrations-connection-status");
                builder.AddMarkupContent(44, "<i class=\"fas fa-check-circle\"></i> ");
                builder.AddContent(45, Loc["Connected"].Value);
                builder.CloseElement();
            }

            // Closes the outer card div, which is the positioning context for the badge.
            builder.CloseElement();

            builder.AddMarkupContent(46, "\n\n");
            // The style block is emitted with every card instance, so several cards repeat
            // identical rules in the page.
            builder.AddMarkupContent(47,
                "<style>\n" +
                "    .integrations-connection-status {\n" +
                "        width: 7.5rem;\n" +
                "        height: 1.5rem;\n" +
                "        background-color: #ECFBF6;\n" +
                "        color: #018737;\n" +
                "        text-align: center;\n" +
                "        position: absolute;\n" +
                "        right: 1rem;\n" +
                "        top: 1rem;\n" +
                "    }\n" +
                "</style>");
        }
    }
}
